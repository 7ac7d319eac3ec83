using System;
using System.IO;
using System.Drawing;
using Xunit;

namespace Melmedex.TurboSystem.AFDCore.Tests
{
	/// <summary>
	/// Fan.Design() and Fan.Analysis() through the SC90C solver. A run changes the process's current
	/// directory, so these tests stay in one class, which xunit runs one test at a time.
	/// </summary>
	public class ThroughflowTests
	{
		private static Fan NewFan(bool igv, bool ogv, float flow, out aerodynamics aero, out geometry geom)
		{
			// A new directory for each fan keeps files from another run out of this one.
			string path = Path.Combine(Path.GetTempPath(), "afd-throughflow-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			aero = new aerodynamics(1450f, 800f, flow, 101325f, 293.15f, igv ? -10f : 0f, 0f, 0.85f, 0.1f, 1.0f, 0.8f);
			geom = new geometry(1.0f, 0.4f, 0.45f, igv, ogv, 2.5f, 2.0f, 2.5f, 1.0f, 1.2f, 1.0f, 11, 9, 13);
			return new Fan(aero, geom, new control(4, 2, 200, 0.001f, 0.8f), "fan", path, AppDomain.CurrentDomain.BaseDirectory);
		}

		private static void AssertFilled(PointF[] points)
		{
			// An array left at its defaults is all zeros, so one point with both coordinates
			// nonzero shows the geometry was written.
			Assert.Contains(points, p => p.X != 0f && p.Y != 0f);
		}

		[Fact]
		public void DesignConvergesOnTheLoadingAndAnalysisGivesItBack()
		{
			aerodynamics aero;
			geometry geom;
			Fan fan = NewFan(true, true, 12f, out aero, out geom);
			fan.Meanline();

			fan.Design();

			throughflow tf = fan.TFlow;
			Assert.InRange(tf.PltEtaAd, 0.5f, 1f);
			Assert.Equal(12f, tf.PltFlow, 2);
			for (int jj = 0; jj < 5; jj++)
			{
				// Exit total pressure of each streamline on the loading that DesignInner's RELA iteration aims at
				float target = aero.Pin + tf.AirLoadParam[jj] * (aero.DeltaP + aero.P0Loss);
				Assert.InRange(tf.PltPt[11, jj], target - 2f, target + 2f);
				// Rotor turns the relative flow towards axial; IGV and OGV leave at their angles
				Assert.True(tf.AirBet1B[1, jj] > tf.AirBet2B[1, jj], "rotor element " + jj + " is not turned");
				Assert.Equal(aero.Alpha1, tf.PltAlpha[4, jj], 1);
				Assert.Equal(aero.Alpha3, tf.PltAlpha[8, jj], 1);
			}
			AssertFilled(geom.IGVLeading);
			AssertFilled(geom.RotorTrailing);
			AssertFilled(geom.OGVTrailing);
			AssertFilled(geom.IGVHubThick);
			AssertFilled(geom.RotorShrThick);
			AssertFilled(geom.OGVHubThick);
			Assert.True(geom.RotorTrailing[0].X > geom.RotorLeading[0].X);

			// tf is the same object after Analysis(), so the design values are copied first;
			// Analysis of the designed blading must give them back.
			float prc = tf.PltPrc;
			float eta = tf.PltEtaAd;
			fan.Analysis();

			Assert.Equal(prc, tf.PltPrc, 4);
			Assert.Equal(eta, tf.PltEtaAd, 3);
			Assert.Equal(12f, tf.PltFlow, 2);
		}

		[Theory]
		[InlineData(true, false)]
		[InlineData(false, true)]
		[InlineData(false, false)]
		public void DesignReadsEveryBladeRowLayout(bool igv, bool ogv)
		{
			aerodynamics aero;
			geometry geom;
			Fan fan = NewFan(igv, ogv, 12f, out aero, out geom);
			fan.Meanline();

			fan.Design();

			throughflow tf = fan.TFlow;
			// The rotor is row 1 when an IGV comes before it, otherwise row 0.
			int rotor = igv ? 1 : 0;
			Assert.Equal(12f, tf.PltFlow, 2);
			Assert.InRange(tf.PltEtaAd, 0.5f, 1f);
			float target = aero.Pin + tf.AirLoadParam[2] * (aero.DeltaP + aero.P0Loss);
			Assert.InRange(tf.PltPt[11, 2], target - 2f, target + 2f);
			Assert.True(tf.AirBet1B[rotor, 4] > tf.AirBet2B[rotor, 4]);
		}

		[Fact]
		public void FailedSolverRunsReachTheCaller()
		{
			aerodynamics aero;
			geometry geom;

			// 300 kg/s through a 1 m annulus chokes: the solver writes no .plt
			Fan choked = NewFan(true, true, 300f, out aero, out geom);
			// Meanline runs first, so the throw comes from the throughflow run and not from a
			// missing meanline.
			choked.Meanline();
			ApplicationException e = Assert.Throws<ApplicationException>(() => choked.Design());
			Assert.Contains("Throughflow calculation failed", e.Message);

			// Analysis without a design has no blading to run
			Fan undesigned = NewFan(true, true, 12f, out aero, out geom);
			undesigned.Meanline();
			e = Assert.Throws<ApplicationException>(() => undesigned.Analysis());
			Assert.Contains("Throughflow calculation failed", e.Message);
		}
	}
}
