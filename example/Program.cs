using System;
using System.IO;
using System.Globalization;

namespace Melmedex.TurboSystem.AFDCore.Example
{
	/// <summary>
	/// Designs and analyses one axial fan with IGV and OGV, and prints the results of each job.
	/// </summary>
	internal class Program
	{
		private static IFormatProvider us = new CultureInfo("en-US");

		internal static int Main(string[] args)
		{
			// Case folder from the first argument, else a folder under the current directory
			string path = Path.GetFullPath(args.Length > 0 ? args[0] : "afd-case") + Path.DirectorySeparatorChar;
			string appPath = AppDomain.CurrentDomain.BaseDirectory;

			// 1 m fan at 1450 rpm: 12 kg/s of air at 1.01325 bar, 293.15 K, 800 Pa rise, IGV at -10 deg, axial exit
			aerodynamics aero = new aerodynamics(1450f, 800f, 12f, 101325f, 293.15f, -10f, 0f, 0.85f, 0.1f, 1.0f, 0.8f);
			geometry geom = new geometry(1.0f, 0.4f, 0.45f, true, true, 2.5f, 2.0f, 2.5f, 1.0f, 1.2f, 1.0f, 11, 9, 13);
			control ctrl = new control(4, 2, 200, 0.001f, 0.8f);
			Fan fan = new Fan(aero, geom, ctrl, "fan", path, appPath);

			try
			{
				fan.Meanline();
				Print("Meanline");
				Print("  Ca1, Ca2 [m/s]", aero.Ca1, aero.Ca2);
				Print("  U tip, U1, U2 [m/s]", aero.UTip, aero.U1, aero.U2);
				Print("  Cw1, Cw2 [m/s]", aero.Cw1, aero.Cw2);
				Print("  Exit whirl angle alpha2 [deg]", aero.Alpha2);
				Print("  Power [W], torque [N.m]", aero.Power, aero.Torque);
				Print("  Efficiency TT, TS, TS pipe", aero.EtaTT, aero.EtaTS, aero.EtaTSPipe);
				Print("  De Haller rotor mean, hub", aero.DeHallerRotMean, aero.DeHallerRotHub);
				Print("  De Haller OGV mean, hub", aero.DeHallerOGVMean, aero.DeHallerOGVHub);

				fan.Design();
				Print("Design");
				Print("  Converged efficiency", fan.TFlow.PltEtaAd);
				Print("  Rotor BET1B, BET2B hub [deg]", fan.TFlow.AirBet1B[1, 0], fan.TFlow.AirBet2B[1, 0]);
				Print("  Rotor BET1B, BET2B tip [deg]", fan.TFlow.AirBet1B[1, 4], fan.TFlow.AirBet2B[1, 4]);

				fan.Analysis();
				Print("Analysis");
				Print("  Flow [kg/s], pressure ratio", fan.TFlow.PltFlow, fan.TFlow.PltPrc);
				Print("  Efficiency", fan.TFlow.PltEtaAd);
				Print("  Power [W], torque [N.m]", fan.TFlow.PltPower, fan.TFlow.PltTorque);
				Console.WriteLine("Case files in " + path + "design and " + path + "analysis");
				return 0;
			}
			catch (ApplicationException e)
			{
				Console.WriteLine(e.Message);
				return 1;
			}
		}

		private static void Print(string label, params float[] values)
		{
			string line = label.PadRight(34);
			foreach (float value in values)
			{
				line += String.Format(us, "{0,12:0.####}", value);
			}
			Console.WriteLine(line);
		}
	}
}
