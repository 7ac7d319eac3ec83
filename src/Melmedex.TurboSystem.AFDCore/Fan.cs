/*
 * Sizes an axial fan stage and lays out its annulus and blade edges. Meanline works out
 * velocities, whirl, loading, efficiencies and hub/tip angles from the inputs in Aero and Geom,
 * then places the duct stations. Design runs Meanline again on each later outer pass using the
 * efficiency that TFlow reports, and calls DesignInner, which writes solver input files, runs
 * TFlow.RunThroughflow several times and corrects the per-span targets from the .plt results.
 * Analysis runs the throughflow once on the current geometry. Every method reads and writes Aero,
 * Geom and TFlow in place, so edge and thickness work needs the stations and blade angles filled
 * in first.
 */
using System;
using System.IO;
using System.Drawing;

namespace Melmedex.TurboSystem.AFDCore
{
	/// <summary>
	/// Results are written back into the aerodynamics and geometry objects the caller passes in,
	/// while the throughflow object is created by and belongs to each Fan.
	/// </summary>
	internal class Fan
	{
	#region private fields
		
		private aerodynamics aero;
		private geometry geom;

		/// <summary>
		/// Built in the constructor from the control object and the application path, and shared by
		/// every design and analysis run of this Fan.
		/// </summary>
		private throughflow tflow;

		private string casename;
		/// <summary>
		/// Used as a prefix by plain string concatenation (for example path + "design"), so it must
		/// already end with a directory separator.
		/// </summary>
		private string path;

	#endregion

	#region constructor

		internal Fan(aerodynamics aero, geometry geom, control ctrl, string casename, string path, string appPath)
		{
            this.aero = aero;
            this.geom = geom;
            this.tflow = new throughflow(ctrl, appPath);

            this.casename = casename;
            this.path = path;
		}
	
	#endregion

	#region internal methods

		/// <summary>
		/// Each assignment below uses values set by earlier lines, so the order of steps matters.
		/// Any exception is rethrown as an ApplicationException that keeps only the message.
		/// </summary>
		internal void Meanline()
		{
			try
			{	// Creating Result folder structure

				// Runs first so the result folders exist before anything later writes files.
				CreateDirs();

				// Computing velocities

				Aero.Ca1 = Aero.Flow / (Aero.Rho * Geom.AreaInlet);
                Aero.Ca2 = Aero.Flow / (Aero.Rho * Geom.AreaOutlet);

                // Dynamic head

                Aero.Pdyn = (float)(0.5 * Aero.Rho * Aero.Ca2 * Aero.Ca2);
                // Pdyn scaled by (1 − h²)², where h is the outlet hub-tip ratio. For h = 0.5 the
                // factor is 0.75² = 0.5625.
                Aero.PdynPipe = (float)(Aero.Pdyn * (1 - Geom.HTROutlet * Geom.HTROutlet) * (1 - Geom.HTROutlet * Geom.HTROutlet));

                // Equations for mean line calculations

                Aero.UTip = (float)(Aero.Omega * Math.PI * Geom.OuterDiameter / 60.0);
                // Mean-radius speeds use the average of the hub and tip radii, so a hub-tip ratio
                // of 0.5 gives 0.75·UTip.
                Aero.U1 = (float)(Aero.UTip * (1 + Geom.HTRInlet) / 2);
                Aero.U2 = (float)(Aero.UTip * (1 + Geom.HTROutlet) / 2);

                // Without an IGV the inlet has no swirl. The caller's Alpha1 is overwritten in
                // Aero itself, and later hub, tip and duct values read this zero.
                if (!Geom.IGV)  { Aero.Alpha1 = 0.0f; }

                Aero.Cw1 = (float)(Aero.Ca1 * Math.Tan(Aero.Alpha1 * Math.PI / 180.0));

                double term1, term2, term3, term4, term5;

                // With an OGV, Cw2 follows directly: the inlet swirl term Cw1·U1/U2, plus the
                // pressure rise and the OGV loss Pdyn·(tan²α3 + MixLoss), each divided by U2·ρ·η.
                if (Geom.OGV)
                {
                    term1 = Aero.Cw1 * Aero.U1 / Aero.U2;
                    term2 = Aero.DeltaP / (Aero.U2 * Aero.Rho * Aero.EtaInput);
                    term3 = Aero.Pdyn / (Aero.U2 * Aero.Rho * Aero.EtaInput);
                    term3 = term3 * (Math.Tan(Aero.Alpha3 * Math.PI / 180.0) * Math.Tan(Aero.Alpha3 * Math.PI / 180.0) + Aero.MixLoss);
                    Aero.Cw2 = (float)(term1 + term2 + term3);
                }

                else
                {
                    // Without an OGV, the exit swirl head 0.5·Cw2² counts as loss. That turns the
                    // work balance into the quadratic Cw2² − 2ηU2·Cw2 + 2ηU1Cw1 + 2ΔP/ρ +
                    // 2·MixLoss·Pdyn/ρ = 0, and term5 is its discriminant divided by 4.
                    term1 = Aero.EtaInput * Aero.EtaInput * Aero.U2 * Aero.U2;
                    term2 = 2.0 * Aero.DeltaP / Aero.Rho;
                    term3 = 2.0 * Aero.MixLoss * Aero.Pdyn / Aero.Rho;
                    term4 = 2.0 * Aero.EtaInput * Aero.U1 * Aero.Cw1;
                    term5 = term1 - term2 - term3 - term4;

                    // A negative discriminant means no real whirl reaches the requested pressure
                    // rise at this speed and efficiency.
                    if (term5 < 0)
                    {
                        throw new ApplicationException("Exit whirl calculation failed.\n\n Please adjust input values and try again.");
                    }
                    
                    // Takes the smaller root, the one with the lower exit swirl.
                    Aero.Cw2 = (float)(Aero.EtaInput * Aero.U2 - Math.Pow(term5, 0.5));
                }


                Aero.PdynWhirl = (float)(0.5 * Aero.Rho * Aero.Cw2 * Aero.Cw2);

                // The loss chosen here matches the loss terms that were used to solve Cw2 in the
                // same branch.
                if (Geom.OGV)
                {
                    Aero.P0Loss = (float)(Aero.Pdyn * (Math.Tan(Math.PI * Aero.Alpha3 / 180.0) * Math.Tan(Math.PI * Aero.Alpha3 / 180.0) + Aero.MixLoss));
                }
                else
                {
                    Aero.P0Loss = Aero.PdynWhirl + Aero.MixLoss * Aero.Pdyn;
                }

                Aero.Alpha2 = (float)(Math.Atan(Aero.Cw2 / Aero.Ca2) * 180.0 / Math.PI);
                // Euler work per unit mass. Power is flow times work, and torque divides power by
                // the angular speed 2π·Omega/60.
                Aero.DeltaH = Aero.U2 * Aero.Cw2 - Aero.U1 * Aero.Cw1;
                Aero.Power = Aero.Flow * Aero.DeltaH;
                
                Aero.Torque = (float)(Aero.Power / (2.0 * Math.PI * Aero.Omega / 60.0));
                
                Aero.PhiMean = Aero.Ca1 / Aero.U1;
				Aero.LoadMean = Aero.DeltaH / (Aero.U2 * Aero.U2);
				// Hub values scale the mean axial velocity by HubVelFactor and use the hub blade
				// speed UTip·HTRInlet. Hub loading scales the work by HubLoadParam.
				Aero.PhiHub = Aero.Ca1 * Aero.HubVelFactor / (Aero.UTip * Geom.HTRInlet);
				Aero.LoadHub = Aero.HubLoadParam * Aero.DeltaH / (Aero.UTip * Aero.UTip * Geom.HTROutlet * Geom.HTROutlet);
                Aero.LoadHub = Aero.LoadHub / 0.85f;

                // Total-to-total efficiency is ΔP/(ρ·ΔH). The total-to-static forms remove the
                // exit dynamic head from ΔP. For example, ΔP 1000, Pdyn 200 and EtaTT 0.8 give
                // EtaTS 0.64.
                Aero.EtaTT = Aero.DeltaP / (Aero.Rho * Aero.DeltaH);
                Aero.EtaTS = Aero.EtaTT * (Aero.DeltaP - Aero.Pdyn) / Aero.DeltaP;
                Aero.EtaTSPipe = Aero.EtaTT * (Aero.DeltaP - Aero.PdynPipe) / Aero.DeltaP;

                // Relative speed is √(Ca² + (U − Cw)²). The De Haller ratio V2/V1 compares the
                // rotor exit relative speed with its inlet relative speed.
                Aero.V1 = Aero.Ca1 * Aero.Ca1 + (Aero.U1 - Aero.Cw1) * (Aero.U1 - Aero.Cw1);
				Aero.V1 = (float)Math.Pow(Aero.V1, 0.5);
                Aero.V2 = Aero.Ca2 * Aero.Ca2 + (Aero.U2 - Aero.Cw2) * (Aero.U2 - Aero.Cw2);
				Aero.V2 = (float)Math.Pow(Aero.V2, 0.5);
                Aero.DeHallerRotMean = Aero.V2 / Aero.V1;

                Aero.U1Hub = Aero.UTip * Geom.HTRInlet;

                Aero.Ca1Hub = Aero.Ca1 * Aero.HubVelFactor;
                Aero.Cw1Hub = (float)(Aero.Ca1Hub * Math.Tan(Math.PI * Aero.Alpha1 / 180.0));
                Aero.V1Hub = (float)((Aero.U1Hub - Aero.Cw1Hub) * (Aero.U1Hub - Aero.Cw1Hub) + Aero.Ca1Hub * Aero.Ca1Hub);
                Aero.V1Hub = (float)Math.Pow(Aero.V1Hub, 0.5);

                Aero.U2Hub = Aero.UTip * Geom.HTROutlet;

                Aero.Ca2Hub = Aero.Ca2 * Aero.HubVelFactor;
                // These two lines make the hub work U2Hub·Cw2Hub − U1Hub·Cw1Hub equal HubLoadParam
                // times the mean work U2·Cw2 − U1·Cw1.
                Aero.Cw2Hub = Aero.HubLoadParam * Aero.Cw2 * Aero.U2 / Aero.U2Hub;
                Aero.Cw2Hub = Aero.Cw2Hub + Aero.Cw1Hub * Aero.U1Hub / Aero.U2Hub - Aero.HubLoadParam * Aero.Cw1 * Aero.U1 / Aero.U2Hub;
                Aero.V2Hub = (float)((Aero.U2Hub - Aero.Cw2Hub) * (Aero.U2Hub - Aero.Cw2Hub) + Aero.Ca2Hub * Aero.Ca2Hub);
                Aero.V2Hub = (float)Math.Pow(Aero.V2Hub, 0.5);
                Aero.DeHallerRotHub = Aero.V2Hub / Aero.V1Hub;

                Aero.C2 = Aero.Ca2 * Aero.Ca2 + Aero.Cw2 * Aero.Cw2;
				Aero.C2 = (float)Math.Pow(Aero.C2, 0.5);
				if (Geom.OGV)
				{
					// Compares the OGV exit speed Ca2/cos α3 with its inlet speed C2.
					Aero.DeHallerOGVMean = (float)(Aero.Ca2 / (Aero.C2 * Math.Cos(Math.PI * Aero.Alpha3 / 180.0)));
				}

                Aero.C2Hub = Aero.Cw2Hub * Aero.Cw2Hub + Aero.Ca2Hub * Aero.Ca2Hub;
                Aero.C2Hub = (float)Math.Pow(Aero.C2Hub, 0.5);

                if (Geom.OGV)
				{
					Aero.DeHallerOGVHub = (float)(Aero.Ca2Hub / (Aero.C2Hub * Math.Cos(Math.PI * Aero.Alpha3 / 180.0)));
				}

                Aero.Alpha2Hub = (float)(Math.Atan(Aero.Cw2Hub / Aero.Ca2Hub) * 180.0 / Math.PI);
                // Alpha2Tip first holds the tip exit whirl, ΔH/UTip plus the inlet whirl, taking
                // the same blade speed at inlet and exit. The next line turns it into an angle
                // against Ca2.
                Aero.Alpha2Tip = (float)(Aero.DeltaH / Aero.UTip + Aero.Ca1 * Math.Tan(Aero.Alpha1 * Math.PI / 180.0));
                Aero.Alpha2Tip = (float)(Math.Atan(Aero.Alpha2Tip / Aero.Ca2) * 180.0 / Math.PI);

                // Acos of Ca/V gives blade angles as magnitudes between 0 and 90 degrees, so the
                // swirl direction is not kept.
                Aero.Beta1Hub = (float)(180.0 / Math.PI * Math.Acos(Aero.Ca1Hub / Aero.V1Hub));
                Aero.Beta2Hub = (float)(180.0 / Math.PI * Math.Acos(Aero.Ca2Hub / Aero.V2Hub));

                Aero.Cw1Tip = (float)(Aero.Ca1 * Math.Tan(Aero.Alpha1 * Math.PI / 180.0));
                Aero.V1Tip = Aero.Ca1 * Aero.Ca1 + (Aero.UTip - Aero.Cw1Tip) * (Aero.UTip - Aero.Cw1Tip);
                Aero.V1Tip = (float)Math.Pow(Aero.V1Tip, 0.5);
                Aero.Beta1Tip = (float)(180.0 / Math.PI * Math.Acos(Aero.Ca1 / Aero.V1Tip));

                Aero.Cw2Tip = Aero.Cw1Tip + Aero.DeltaH / Aero.UTip;
                Aero.V2Tip = Aero.Ca2 * Aero.Ca2 + (Aero.UTip - Aero.Cw2Tip) * (Aero.UTip - Aero.Cw2Tip);
                Aero.V2Tip = (float)Math.Pow(Aero.V2Tip, 0.5);
                Aero.Beta2Tip = (float)(180.0 / Math.PI * Math.Acos(Aero.Ca2 / Aero.V2Tip));

                float f_factor = 0.7f;

                // Gives the mean loading at which the exit relative speed is f_factor times V1: 1
                // − √((f·V1)² − Ca2²)/U2 − U1·Cw1/U2². If (f·V1)² ≤ Ca2², the root term is set to
                // zero, leaving the bound 1 − U1·Cw1/U2².
                Aero.MaxRotLoadMean = f_factor * f_factor * (Aero.V1 * Aero.V1) - Aero.Ca2 * Aero.Ca2;
                
                if (Aero.MaxRotLoadMean > 0) { Aero.MaxRotLoadMean = (float)(Math.Pow(Aero.MaxRotLoadMean, 0.5) / Aero.U2); }
                else { Aero.MaxRotLoadMean = 0.0f; }

                Aero.MaxRotLoadMean = 1.0f - Aero.MaxRotLoadMean - Aero.U1 / Aero.U2 * (Aero.Cw1 / Aero.U2);


                // Same limit at the hub, then divided by 0.85 like LoadHub and capped at 1.
                Aero.MaxRotLoadHub = f_factor * f_factor * (Aero.V1Hub * Aero.V1Hub) - Aero.Ca2Hub * Aero.Ca2Hub;

                if (Aero.MaxRotLoadHub > 0) { Aero.MaxRotLoadHub = (float)(Math.Pow(Aero.MaxRotLoadHub, 0.5) / Aero.U2Hub); }
                else { Aero.MaxRotLoadHub = 0.0f; }
                
                Aero.MaxRotLoadHub = 1.0f - Aero.MaxRotLoadHub - Aero.U1Hub / Aero.U2Hub * (Aero.Cw1Hub / Aero.U2Hub);
                Aero.MaxRotLoadHub = Aero.MaxRotLoadHub / 0.85f;
                if (Aero.MaxRotLoadHub > 1.0) { Aero.MaxRotLoadHub = 1.0f; }

				// true makes CalcDuctGeom seed the hub and tip blade angles from the meanline
				// values before it places the stations.
				CalcDuctGeom(true);
			}
			catch (Exception e)
			{
				throw new ApplicationException(e.Message);
			}
		}

		/// <summary>
		/// Creates the root folder, its design and analysis subfolders, and a VistaAFD folder under
		/// the local application data directory, skipping any that already exist.
		/// </summary>
		internal void CreateDirs()
		{
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			if (!Directory.Exists(path + "design"))
			{	// Creating Result folder
				Directory.CreateDirectory(path + "design");
			}
			if (!Directory.Exists(path + "analysis"))
			{	// Creating Result folder
				Directory.CreateDirectory(path + "analysis");
			}

            String spacer = Path.DirectorySeparatorChar.ToString();
            String tempPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + spacer + "VistaAFD";
			if (!Directory.Exists(tempPath))
			{
				Directory.CreateDirectory(tempPath);
			}
		}

		/// <summary>
		/// The first outer pass does not call Meanline, so the caller must run Meanline before
		/// Design. Each later pass replaces EtaInput with the efficiency from the previous
		/// throughflow run and then redoes the meanline before the inner loop.
		/// </summary>
		internal void Design()
		{
			try
			{
				for (int ii = 0; ii < TFlow.Ctrl.OuterIter; ii++)
				{
					if (ii > 0)
					{
						Aero.EtaInput = TFlow.PltEtaAd;
						Meanline();
					}
					DesignInner();
				}

				// Runs after the loop, so edges and thickness use the blade angles and station
				// geometry from the last throughflow pass. They run even when OuterIter is zero or
				// less.
				CalcEdgeGeom();
				CalcThickness();
			}
			catch (Exception e)
			{
				throw new ApplicationException(e.Message);
			}

		}

		/// <summary>
		/// Writes the solver inputs and runs the throughflow InnerIter times. After each run it
		/// shifts the per-span targets in AirRela by the gap between the target and the computed
		/// result.
		/// </summary>
		internal void DesignInner()
		{
			try
			{
				// Initializing variable to be sent to SC90C

				for (int ii = 0; ii < 3; ii++)
				{
					for (int jj = 0; jj < 5; jj++)
					{
						TFlow.AirBet1B[ii, jj] = 0.0f;
						TFlow.AirBet2B[ii, jj] = 0.0f;
						TFlow.AirChord[ii, jj] = 0.0f;
						TFlow.AirToverC[ii, jj] = 0.0f;
						TFlow.AirRLE[ii, jj] = 0.0f;
						TFlow.AirRela[ii, jj] = 0.0f;
					}
				}

				// Plot arrays are cleared so values from an earlier pass cannot linger where a new
				// run writes nothing.
				for (int ii = 0; ii < 12; ii++)
				{
					for (int jj = 0; jj < 6; jj++)
					{
						TFlow.PltFspan[ii, jj] = 0.0f;
						TFlow.PltAlpha[ii, jj] = 0.0f;
						TFlow.PltPt[ii, jj] = 0.0f;
						TFlow.PltBetaBlade[ii, jj] = 0.0f;
						TFlow.PltInc[ii, jj] = 0.0f;
						TFlow.PltBeta[ii, jj] = 0.0f;
						TFlow.PltDeHal[ii, jj] = 0.0f;
						TFlow.PltDf[ii, jj] = 0.0f;
						TFlow.PltDevn[ii, jj] = 0.0f;
						TFlow.PltLoad[ii, jj] = 0.0f;
						TFlow.PltPhi[ii, jj] = 0.0f;
					}
				}

				TFlow.Ctrl.WriteFile(path + "design\\" + casename + ".con");

				TFlow.WriteFilFile(path + "design\\sc90.fil", casename, true);

				// Initializing loadparams for stage station 0-4

				float expfact = (float)Math.Pow(Geom.HTROutlet, 0.41);
				float blparam1 = (1.0f - Aero.HubLoadParam) / (1.0f + expfact);
				float blparam2 = expfact * blparam1;
				float blparam3 = expfact * blparam2;
				float blparam4 = expfact * blparam3;

				TFlow.AirLoadParam[0] = Aero.HubLoadParam;
				TFlow.AirLoadParam[1] = TFlow.AirLoadParam[0] + blparam1;
				TFlow.AirLoadParam[2] = TFlow.AirLoadParam[1] + blparam2;
				TFlow.AirLoadParam[3] = TFlow.AirLoadParam[2] + blparam3;
				TFlow.AirLoadParam[4] = TFlow.AirLoadParam[3] + blparam4;

				// Initializing residual angle distribution from SC90C
				int ss = 0;
				if (Geom.IGV)
				{
					for (int ii = 0; ii < 5; ii++)
					{
						TFlow.AirRela[ss, ii] = Aero.Alpha1;
					}
					ss = ss + 1;
				}

				for (int ii = 0; ii < 5; ii++)
				{
					// For example, Pin 101325, ΔP 1000, P0Loss 200 and a load parameter of 1 give
					// a ratio of about 1.0118.
					TFlow.AirRela[ss, ii] = (Aero.Pin + TFlow.AirLoadParam[ii] * (Aero.DeltaP + Aero.P0Loss)) / Aero.Pin;
				}
				ss = ss + 1;

				if (Geom.OGV)
				{
					for (int ii = 0; ii < 5; ii++)
					{
						TFlow.AirRela[ss, ii] = Aero.Alpha3;
					}
				}

				for (int ii = 0; ii < TFlow.Ctrl.InnerIter; ii++)
				{
					TFlow.WriteGeoFile(path + "design\\" + casename + ".geo", Geom);

					TFlow.WriteAirFile(path + "design\\" + casename + ".air", Aero, Geom, false);

					// Earlier outputs are deleted so that a run producing no new file cannot leave
					// a stale one to be read.
					if (File.Exists(path + "design\\" + casename + ".plt")) { File.Delete(path + "design\\" + casename + ".plt"); }
					if (File.Exists(path + "design\\SC90C.log")) { File.Delete(path + "design\\SC90C.log"); }
					if (File.Exists(path + "design\\" + casename + ".out")) { File.Delete(path + "design\\" + casename + ".out"); }
					if (File.Exists(path + "design\\" + casename + ".hst")) { File.Delete(path + "design\\" + casename + ".hst"); }
					if (File.Exists(path + "design\\" + casename + ".aor")) { File.Delete(path + "design\\" + casename + ".aor"); }

                    TFlow.RunThroughflow(path + "design");

                    TFlow.ReadPltFile(path + "design\\" + casename + ".plt", Aero, Geom);

					// Calculating ducts geometry to be sent to SC90C
					CalcDuctGeom(false);

					for (int jj = 0; jj < 5; jj++)
					{
						ss = 0;
						if (Geom.IGV)
						{ // psi = psi_new + psi_SC90C - psi_SC90C_s1
							// Moves the IGV target by the difference between the current target
							// and the computed station-4 angle. A converged target stops changing.
							TFlow.AirRela[ss, jj] = Aero.Alpha1 + (TFlow.AirRela[ss, jj] - TFlow.PltAlpha[4, jj]);
							ss = ss + 1;
						}

						// Together with the next line: new target = old target + (design ratio −
						// computed ratio at station 11).
						TFlow.AirRela[ss, jj] = (float)(TFlow.AirRela[ss, jj] - TFlow.PltPt[11, jj] / Aero.Pin); // psi - PtRelative (station 11) / Pt1
						TFlow.AirRela[ss, jj] = TFlow.AirRela[ss, jj] + (Aero.Pin + TFlow.AirLoadParam[jj] * (Aero.DeltaP + Aero.P0Loss)) / Aero.Pin;

						// The rotor target ratio is not allowed below 1.
						if (TFlow.AirRela[ss, jj] < 1)
						{
							TFlow.AirRela[ss, jj] = 1.0f;
						}
						ss = ss + 1;

						if (Geom.OGV)
						{ // alpha = alpha_new + alpha_SC90C - alpha_SC90C_s3
							TFlow.AirRela[ss, jj] = Aero.Alpha3 + (TFlow.AirRela[ss, jj] - TFlow.PltAlpha[8, jj]);
						}
					}
				}
				// Reads the .aor output of the last inner run only.
				TFlow.ReadAorFile(path + "design\\" + casename + ".aor");
			}
			catch (Exception e)
			{
				// The message points to the design log file. The original exception type is lost.
				throw new ApplicationException("\n\nThroughflow calculation failed.\n" + e.Message +
                                               "\n\nPlease check the log file for further details:\n" + path + "design\\AFD.hst");
			}
		}

        /// <summary>
        /// Solves the current geometry once in the analysis folder. It does not redo the duct
        /// layout, and it passes true to WriteAirFile where the design runs pass false.
        /// </summary>
        internal void Analysis()
        {
            try
            {
                TFlow.WriteGeoFile(path + "analysis\\" + casename + ".geo", Geom);
                TFlow.Ctrl.WriteFile(path + "analysis\\" + casename + ".con");
                TFlow.WriteFilFile(path + "analysis\\sc90.fil", casename, false);
                TFlow.WriteAirFile(path + "analysis\\" + casename + ".air", Aero, Geom, true);

                if (File.Exists(path + "analysis\\" + casename + ".plt")) { File.Delete(path + "analysis\\" + casename + ".plt"); }
                if (File.Exists(path + "analysis\\SC90C.log")) { File.Delete(path + "analysis\\SC90C.log"); }
                if (File.Exists(path + "analysis\\" + casename + ".out")) { File.Delete(path + "analysis\\" + casename + ".out"); }
                if (File.Exists(path + "analysis\\" + casename + ".hst")) { File.Delete(path + "analysis\\" + casename + ".hst"); }

                TFlow.RunThroughflow(path + "analysis");

                TFlow.ReadPltFile(path + "analysis\\" + casename + ".plt", Aero, Geom);
                CalcEdgeGeom();
                CalcThickness();
            }
            catch (Exception e)
            {
                throw new ApplicationException("\n\nThroughflow calculation failed.\n" + e.Message + "\n\nPlease check the log file for further details:\n" + path + "analysis\\AFD.hst");
            }
        }

		/// <summary>
		/// Rows 3/4, 5/6 and 7/8 of PltBetaBlade hold the IGV, rotor and OGV leading/trailing blade
		/// angles. Column 0 is the hub and column 4 the shroud. Any exception is replaced by a
		/// generic message.
		/// </summary>
		internal void CalcDuctGeom(bool meanline)
		{
			try
			{
				if (meanline)
				{
					if (Geom.IGV)
					{
						TFlow.PltBetaBlade[3, 0] = 0.0f;
						TFlow.PltBetaBlade[3, 4] = 0.0f;
						TFlow.PltBetaBlade[4, 0] = Aero.Alpha1;
						TFlow.PltBetaBlade[4, 4] = Aero.Alpha1;
					}
					TFlow.PltBetaBlade[5, 0] = Aero.Beta1Hub;
					TFlow.PltBetaBlade[5, 4] = Aero.Beta1Tip;
					TFlow.PltBetaBlade[6, 0] = Aero.Beta2Hub;
					TFlow.PltBetaBlade[6, 4] = Aero.Beta2Tip;
					if (Geom.OGV)
					{
						TFlow.PltBetaBlade[7, 0] = Aero.Alpha2Hub;
						TFlow.PltBetaBlade[7, 4] = Aero.Alpha2Tip;
						TFlow.PltBetaBlade[8, 0] = Aero.Alpha3;
						TFlow.PltBetaBlade[8, 4] = Aero.Alpha3;
					}
				}


                // Chord is blade height divided by the row's ratio. Its axial extent is chord
                // times the cosine of the mean of the LE and TE angles. For example, height 0.2,
                // ratio 2 and angles 40° and 60° give 0.1·cos 50° ≈ 0.064. The shroud chord is
                // scaled by the trim value.
                float igvChord = Geom.BladeHtIGV / Geom.RatioIGV;
				float igvAngleBar = (TFlow.PltBetaBlade[3, 0] + TFlow.PltBetaBlade[4, 0]) / 2.0f;
                float dxIGVDR = (float)(igvChord * Math.Cos(igvAngleBar * Math.PI / 180.0));
				float igvChordS = igvChord * Geom.TrimIGV;
                float igvAngleBarS = (TFlow.PltBetaBlade[3, 4] + TFlow.PltBetaBlade[4, 4]) / 2.0f;
                float dxIGVS = (float)(igvChordS * Math.Cos(igvAngleBarS * Math.PI / 180.0));

                float rtrChord = Geom.BladeHt / Geom.RatioRotor;
                float rtrAngleBar = (TFlow.PltBetaBlade[5, 0] + TFlow.PltBetaBlade[6, 0]) / 2.0f;
                float dxRtrDR = (float)(rtrChord * Math.Cos(rtrAngleBar * Math.PI / 180.0));
				float rtrChordS = rtrChord * Geom.TrimRotor;
                float rtrAngleBarS = (TFlow.PltBetaBlade[5, 4] + TFlow.PltBetaBlade[6, 4]) / 2.0f;
                float dxRtrS = (float)(rtrChordS * Math.Cos(rtrAngleBarS * Math.PI / 180.0));
                
                float ogvChord = Geom.BladeHtOGV / Geom.RatioOGV;
                float ogvAngleBar = (TFlow.PltBetaBlade[7, 0] + TFlow.PltBetaBlade[8, 0]) / 2.0f;
                float dxOGVDR = (float)(ogvChord * Math.Cos(ogvAngleBar * Math.PI / 180.0));
				float ogvChordS = ogvChord * Geom.TrimOGV;
                float ogvAngleBarS = (TFlow.PltBetaBlade[7, 4] + TFlow.PltBetaBlade[8, 4]) / 2.0f;
                float dxOGVS = (float)(ogvChordS * Math.Cos(ogvAngleBarS * Math.PI / 180.0));
				
				// Station 5=RotorLeadingEdge, 6=RotorTrailingEdge
				Geom.Hub[5].X = 0.0f;
				Geom.Shr[5].X = Geom.Hub[5].X + 0.5f * (dxRtrDR - dxRtrS);
				Geom.Hub[5].Y = Geom.OuterDiameter * Geom.HTRInlet / 2;
				Geom.Shr[5].Y = Geom.OuterDiameter / 2;
				Geom.Flags[5] = "0   6   1";

				Geom.Hub[6].X = Geom.Hub[5].X + dxRtrDR;
				Geom.Shr[6].X = Geom.Shr[5].X + dxRtrS;
				// The hub radius changes from the inlet to the outlet hub-tip ratio across the
				// rotor, while the shroud stays at D/2.
				Geom.Hub[6].Y = Geom.OuterDiameter * Geom.HTROutlet / 2;
				Geom.Shr[6].Y = Geom.OuterDiameter / 2;
				Geom.Flags[6] = "0   8   1";
				// Station 4=IGVTrailingEdge
				Geom.Hub[4].X = Geom.Hub[5].X - 0.5f * dxRtrDR;
				Geom.Shr[4].X = Geom.Hub[4].X - 0.5f * (dxIGVDR - dxIGVS);
				Geom.Hub[4].Y = Geom.Hub[5].Y;
				Geom.Shr[4].Y = Geom.Shr[5].Y;
				// IGV and OGV stations are placed whether or not the row exists; only the flags
				// depend on the row being present.
				if (Geom.IGV)
				{
					Geom.Flags[4] = "0   3   0";
				}
				// Station 3=IGVLeadingEdge
				Geom.Hub[3].X = Geom.Hub[4].X - dxIGVDR;
				Geom.Shr[3].X = Geom.Shr[4].X - dxIGVS;
				Geom.Hub[3].Y = Geom.Hub[5].Y;
				Geom.Shr[3].Y = Geom.Shr[5].Y;
				if (Geom.IGV)
				{
					Geom.Flags[3] = "0   1   0";
				}
				// Station 7=OGVLeadingEdge
				Geom.Hub[7].X = Geom.Hub[6].X + 0.5f * dxRtrDR;
				Geom.Shr[7].X = Geom.Hub[7].X + 0.5f * (dxOGVDR - dxOGVS);
				Geom.Hub[7].Y = Geom.Hub[6].Y;
				Geom.Shr[7].Y = Geom.Shr[6].Y;
				if (Geom.OGV)
				{
					Geom.Flags[7] = "0   1   1";
				}
				// Station 8=OGVTrailingEdge
				Geom.Hub[8].X = Geom.Hub[7].X + dxOGVDR;
				Geom.Shr[8].X = Geom.Shr[7].X + dxOGVS;
				Geom.Hub[8].Y = Geom.Hub[6].Y;
				Geom.Shr[8].Y = Geom.Shr[6].Y;
				if (Geom.OGV)
				{
					Geom.Flags[8] = "0   3   1";
				}
				// Station 9=25%post OGV
				Geom.Hub[9].X = Geom.Hub[8].X + 0.25f * Geom.BladeHtOGV;
				Geom.Shr[9].X = Geom.Hub[9].X;
				Geom.Hub[9].Y = Geom.Hub[6].Y;
				Geom.Shr[9].Y = Geom.Shr[6].Y;
				// Station 10=50%post OGV
				Geom.Hub[10].X = Geom.Hub[8].X + 0.5f * Geom.BladeHtOGV;
				Geom.Shr[10].X = Geom.Hub[10].X;
				Geom.Hub[10].Y = Geom.Hub[6].Y;
				Geom.Shr[10].Y = Geom.Shr[6].Y;
				// Station 11=100%post OGV
				Geom.Hub[11].X = Geom.Hub[8].X + Geom.BladeHtOGV;
				Geom.Shr[11].X = Geom.Hub[11].X;
				Geom.Hub[11].Y = Geom.Hub[6].Y;
				Geom.Shr[11].Y = Geom.Shr[6].Y;
				// Station 2=25%pre IGV
				Geom.Hub[2].X = Geom.Hub[3].X - 0.25f * Geom.BladeHtIGV;
				Geom.Shr[2].X = Geom.Hub[2].X;
				Geom.Hub[2].Y = Geom.Hub[5].Y;
				Geom.Shr[2].Y = Geom.Shr[5].Y;
				// Station 1=50%pre IGV
				Geom.Hub[1].X = Geom.Hub[3].X - 0.5f * Geom.BladeHtIGV;
				Geom.Shr[1].X = Geom.Hub[1].X;
				Geom.Hub[1].Y = Geom.Hub[5].Y;
				Geom.Shr[1].Y = Geom.Shr[5].Y;
				// Station 0=100%pre IGV
				Geom.Hub[0].X = Geom.Hub[3].X - Geom.BladeHtIGV;
				Geom.Shr[0].X = Geom.Hub[0].X;
				Geom.Hub[0].Y = Geom.Hub[5].Y;
				Geom.Shr[0].Y = Geom.Shr[5].Y;

			}
			catch
			{
				throw new ApplicationException("Annulus geometry calculation failed.");
			}
		}

		/// <summary>
		/// Builds edge points at five spans, ii = 0 to 4, a quarter of the span apart. The same
		/// scratch arrays are reused for each row; deltatheta[0] always belongs to the current row
		/// because the hub entry is computed first.
		/// </summary>
		internal void CalcEdgeGeom()
		{
            try
            {

                float[] fspan = new float[5];
                float[] bladeAngle = new float[5];
                float[] chord = new float[5];
                float[] dx = new float[5];
                float[] meanradius = new float[5];
                float[] deltatheta = new float[5];

                // IGV Leading/Trailing edge geometry
                for (int ii = 0; ii < 5; ii++)
				{
					if (Geom.IGV)
					{
						// fspan grows linearly from the root value to root·Trim at the shroud. For
						// example, with Trim 0.8, ii = 2 gives a factor of 0.9.
						fspan[ii] = Geom.BladeHtIGV / Geom.RatioIGV * (1.0f + 0.25f * ii * (Geom.TrimIGV - 1));
						bladeAngle[ii] = 0.5f * (TFlow.PltBetaBlade[3, ii] + TFlow.PltBetaBlade[4, ii]);
						chord[ii] = (float)(fspan[ii] * Math.Cos(bladeAngle[ii] * Math.PI / 180));
						// Takes the average of the LE and TE x at the hub and at the shroud,
						// interpolated to this span. Edges are placed half a chord either side of
						// it.
						dx[ii] = (Geom.Hub[3].X + Geom.Hub[4].X) * (1.0f - 0.25f * ii) + (Geom.Shr[3].X + Geom.Shr[4].X) * (0.25f * ii);
						dx[ii] = dx[ii] * 0.5f;
						Geom.IGVLeading[ii].X = dx[ii] - 0.5f * chord[ii];
						Geom.IGVLeading[ii].Y = Geom.Hub[3].Y * (1.0f - 0.25f * ii) + Geom.Shr[3].Y * (0.25f * ii);
						Geom.IGVTrailing[ii].X = dx[ii] + 0.5f * chord[ii];
						Geom.IGVTrailing[ii].Y = Geom.Hub[4].Y * (1.0f - 0.25f * ii) + Geom.Shr[4].Y * (0.25f * ii);
						// Chord over mean radius is an angle in radians. Multiplied by the mean
						// tangent of the edge angles and converted to degrees, it gives
						// deltatheta. ThetaLE is 0.425 times its drop from the hub, so the hub
						// entry is 0.
						meanradius[ii] = chord[ii] / ((Geom.IGVLeading[ii].Y + Geom.IGVTrailing[ii].Y) / 2);
						deltatheta[ii] = (float)((Math.Tan(TFlow.PltBetaBlade[3, ii] * Math.PI / 180) + Math.Tan(TFlow.PltBetaBlade[4, ii] * Math.PI / 180)) / 2);
						deltatheta[ii] = (float)(deltatheta[ii] * meanradius[ii] * 180 / Math.PI);
						Geom.IGVThetaLE[ii] = 0.425f * (deltatheta[0] - deltatheta[ii]);
					}
				}
				
				// Rotor Leading/Trailing edge geometry
				for (int ii = 0; ii < 5; ii++)
				{
					fspan[ii] = Geom.BladeHt / Geom.RatioRotor * (1.0f + 0.25f * ii * (Geom.TrimRotor - 1));
					bladeAngle[ii] = 0.5f * (TFlow.PltBetaBlade[5, ii] + TFlow.PltBetaBlade[6, ii]);
					chord[ii] = (float)(fspan[ii] * Math.Cos(bladeAngle[ii] * Math.PI / 180));
					dx[ii] = (Geom.Hub[5].X + Geom.Hub[6].X) * (1.0f - 0.25f * ii) + (Geom.Shr[5].X + Geom.Shr[6].X) * (0.25f * ii);
					dx[ii] = dx[ii] * 0.5f;
					Geom.RotorLeading[ii].X = dx[ii] - 0.5f * chord[ii];
					Geom.RotorLeading[ii].Y = Geom.Hub[5].Y * (1.0f - 0.25f * ii) + Geom.Shr[5].Y * (0.25f * ii);
					Geom.RotorTrailing[ii].X = dx[ii] + 0.5f * chord[ii];
					Geom.RotorTrailing[ii].Y = Geom.Hub[6].Y * (1.0f - 0.25f * ii) + Geom.Shr[6].Y * (0.25f * ii);
					meanradius[ii] = chord[ii] / ((Geom.RotorLeading[ii].Y + Geom.RotorTrailing[ii].Y) / 2);
					deltatheta[ii] = (float)((Math.Tan(TFlow.PltBetaBlade[5, ii] * Math.PI / 180) + Math.Tan(TFlow.PltBetaBlade[6, ii] * Math.PI / 180)) / 2);
					deltatheta[ii] = (float)(deltatheta[ii] * meanradius[ii] * 180 / Math.PI);
					Geom.RotorThetaLE[ii] = 0.425f * (deltatheta[0] - deltatheta[ii]);
				}

				// OGV Leading/Trailing edge geometry
				for (int ii = 0; ii < 5; ii++)
				{
					if (Geom.OGV)
					{
						fspan[ii] = Geom.BladeHtOGV / Geom.RatioOGV * (1.0f + 0.25f * ii * (Geom.TrimOGV - 1));
						bladeAngle[ii] = 0.5f * (TFlow.PltBetaBlade[7, ii] + TFlow.PltBetaBlade[8, ii]);
						chord[ii] = (float)(fspan[ii] * Math.Cos(bladeAngle[ii] * Math.PI / 180));
						dx[ii] = (Geom.Hub[7].X + Geom.Hub[8].X) * (1.0f - 0.25f * ii) + (Geom.Shr[7].X + Geom.Shr[8].X) * (0.25f * ii);
						dx[ii] = dx[ii] * 0.5f;
						Geom.OGVLeading[ii].X = dx[ii] - 0.5f * chord[ii];
						Geom.OGVLeading[ii].Y = Geom.Hub[7].Y * (1.0f - 0.25f * ii) + Geom.Shr[7].Y * (0.25f * ii);
						Geom.OGVTrailing[ii].X = dx[ii] + 0.5f * chord[ii];
						Geom.OGVTrailing[ii].Y = Geom.Hub[8].Y * (1.0f - 0.25f * ii) + Geom.Shr[8].Y * (0.25f * ii);
						meanradius[ii] = chord[ii] / ((Geom.OGVLeading[ii].Y + Geom.OGVTrailing[ii].Y) / 2);
						deltatheta[ii] = (float)((Math.Tan(TFlow.PltBetaBlade[7, ii] * Math.PI / 180) + Math.Tan(TFlow.PltBetaBlade[8, ii] * Math.PI / 180)) / 2);
						deltatheta[ii] = (float)(deltatheta[ii] * meanradius[ii] * 180 / Math.PI);
						Geom.OGVThetaLE[ii] = 0.425f * (deltatheta[0] - deltatheta[ii]);
					}
				}
			}
			catch
			{
				throw new ApplicationException("Leading/trailing edge geometry calculation failed.");
			}
		}

		/// <summary>
		/// Builds thickness profiles at the hub and shroud of each present row from the edge points
		/// and the AirBet1B/AirBet2B angles. The rotor shroud passes a thickness ratio of 0.03;
		/// every other call passes 0.08.
		/// </summary>
		internal void CalcThickness()
		{
			// x-coord%age of blade thickness calculations
			// Sent to geometry modules
			float[] x_coord = new float[21];

			// The 21 chord fractions start at 0.01 and each step grows by a factor of e^0.12:
			// 0.01, about 0.0213, about 0.0340, and so on up to about 0.90.
			x_coord[0] = 0.01f;

			for (int ii = 0; ii < 20; ii++)
			{
				x_coord[ii + 1] = x_coord[ii] + x_coord[0] * (float)Math.Exp(0.12 * (ii + 1));
			}

			// IGV
			int ss = 0;
			// ss follows the row order used for AirRela in DesignInner: IGV first when present,
			// then the rotor, then the OGV.
			if (Geom.IGV)
			{
				Geom.IGVHubThick = Thickness(Geom.IGVLeading[0], TFlow.AirBet1B[ss, 0], Geom.IGVTrailing[0], TFlow.AirBet2B[ss, 0], x_coord, 0.08f);
				Geom.IGVShrThick = Thickness(Geom.IGVLeading[4], TFlow.AirBet1B[ss, 4], Geom.IGVTrailing[4], TFlow.AirBet2B[ss, 4], x_coord, 0.08f);
				ss++;
			}

			// Rotor
			Geom.RotorHubThick = Thickness(Geom.RotorLeading[0], TFlow.AirBet1B[ss, 0], Geom.RotorTrailing[0], TFlow.AirBet2B[ss, 0], x_coord, 0.08f);
			Geom.RotorShrThick = Thickness(Geom.RotorLeading[4], TFlow.AirBet1B[ss, 4], Geom.RotorTrailing[4], TFlow.AirBet2B[ss, 4], x_coord, 0.03f);
			ss++;

			// OGV
			if (Geom.OGV)
			{
				Geom.OGVHubThick = Thickness(Geom.OGVLeading[0], TFlow.AirBet1B[ss, 0], Geom.OGVTrailing[0], TFlow.AirBet2B[ss, 0], x_coord, 0.08f);
				Geom.OGVShrThick = Thickness(Geom.OGVLeading[4], TFlow.AirBet1B[ss, 4], Geom.OGVTrailing[4], TFlow.AirBet2B[ss, 4], x_coord, 0.08f);
			}
		}

        /// <summary>
        /// Samples a 101-point camber line between the edges. It finds where each chord fraction
        /// lies along x, then scales it to a percentage of the final camber x, and scales the NACA
        /// Y values from Geom.CalcNACA by the final camber y.
        /// </summary>
        internal PointF[] Thickness(PointF LEpt, float LEbeta, PointF TEpt, float TEbeta, float[] x_coord, float ToverC)
        {
            int num = 101;
            PointF[] camberline = CamberLine(num,
                                    LEpt,
                                    LEbeta,
                                    TEpt,
                                    TEbeta);


            float[] meridional = Meridional(camberline, x_coord);

            float xScale = camberline[num - 1].X;
            float yScale = camberline[num - 1].Y;
            PointF[] naca = new PointF[x_coord.Length];

            for (int jj = 0; jj < x_coord.Length; jj++)
            {
                naca[jj] = new PointF(x_coord[jj], 0.0f);
            }

            Geom.CalcNACA(ToverC, naca);

            PointF[] thickness = new PointF[x_coord.Length];
            for (int ii = 0; ii < x_coord.Length; ii++)
            {
                thickness[ii] = new PointF(100 * meridional[ii] / xScale, naca[ii].Y * yScale);
            }

            return thickness;
        }

        /// <summary>
        /// Blade angle varies linearly from LEbeta to TEbeta. x advances by a fixed ds, the edge
        /// distance divided by numPts − 1, while y advances by ds divided by the cosine of the
        /// step's mean angle. For example, a 0.1 span and 101 points give ds 0.001, and at 30° each
        /// y step is about 0.00115.
        /// </summary>
        internal PointF[] CamberLine(int numPts, PointF LEpt, float LEbeta, PointF TEpt, float TEbeta)
        {
            float ds;
            float[] beta = new float[numPts];
            float[] bavg = new float[numPts];
            float[] y = new float[numPts];
            float[] x = new float[numPts];

            PointF[] camber = new PointF[numPts];

            ds = (float)Math.Sqrt((LEpt.X - TEpt.X) * (LEpt.X - TEpt.X) + (LEpt.Y - TEpt.Y) * (LEpt.Y - TEpt.Y)) / (numPts - 1);

            beta[0] = LEbeta;
            bavg[0] = 0.0f;
            y[0] = 0.0f;
            x[0] = 0.0f;
            camber[0] = new PointF(x[0], y[0]);

            for (int ii = 1; ii < numPts; ii++)
            {
                // For angles under 90° in magnitude, the cosine is positive and at most 1, so y
                // rises by at least ds each step. Meridional depends on this steady rise.
                beta[ii] = (1.0f - (float)ii / (float)(numPts - 1)) * LEbeta + (float)ii / (float)(numPts - 1) * TEbeta;
                bavg[ii] = (beta[ii] + beta[ii - 1]) / 2;

                y[ii] = y[ii - 1] + ds / (float)Math.Cos(Math.PI / 180.0 * bavg[ii]);
                x[ii] = x[ii - 1] + ds;
                camber[ii] = new PointF(x[ii], y[ii]);
            }
            return camber;
        }

        /// <summary>
        /// Works on copies of both inputs. For each fraction p it targets p times the final camber
        /// y, finds the first point above that height and interpolates x linearly from it and the
        /// point before.
        /// </summary>
        internal float[] Meridional(PointF[] camberline, float[] percentCam)
        {
            PointF[] cam = new PointF[camberline.Length];
            for (int ii = 0; ii < camberline.Length; ii++)
            {
                cam[ii] = camberline[ii];
            }

            float[] coord = new float[percentCam.Length];
            for (int ii = 0; ii < percentCam.Length; ii++)
            {
                coord[ii] = percentCam[ii];
            }

            float[] camX = new float[camberline.Length];
            float[] camY = new float[camberline.Length];
            float[] meridional = new float[percentCam.Length];

            float maxHeight = cam[camberline.Length - 1].Y;

            for (int jj = 0; jj < camberline.Length; jj++)
            {
                camX[jj] = cam[jj].X;
                camY[jj] = cam[jj].Y;
            }

            float currentY;
            for (int ii = 0; ii < percentCam.Length; ii++)
            {
                // A fraction of 1 or more finds no higher point and leaves 0. A negative fraction
                // matches point 0, and jj − 1 is then out of range.
                currentY = coord[ii] * maxHeight;

                for (int jj = 0; jj < camberline.Length; jj++)
                {
                    if (camY[jj] > currentY)
                    {
                        meridional[ii] = camX[jj - 1] * (camY[jj] - currentY) / (camY[jj] - camY[jj - 1]) +
                                         camX[jj] * (currentY - camY[jj - 1]) / (camY[jj] - camY[jj - 1]);

                        break;
                    }
                }
            }

            return meridional;
        }
    #endregion

    #region internal properties
		
		/// <summary>
		/// Aero, Geom and TFlow return the objects held in the fields, so callers see every value
		/// the methods write.
		/// </summary>
		internal aerodynamics Aero
		{
			get
			{
				return (this.aero);
			}
		}
		
		internal geometry Geom
		{
			get
			{
				return (this.geom);
			}
		}

		internal throughflow TFlow
		{
			get
			{
				return (this.tflow);
			}
		}
	#endregion	
	}
}
