/*
 * Prepares input files for an external throughflow solver, runs its native library on a worker
 * thread, and parses the solver's result file into per-plane, per-element arrays plus derived
 * performance figures. Blade-row data lives in the air* fields, which are filled either by
 * ReadAorFile or by the geometry-driven branch of WriteAirFile. WriteAirFile in analysis mode
 * writes back whatever ReadAorFile stored, so without that call it writes the constructor's zeros
 * and an empty title. WriteFilFile and WriteGeoFile write further inputs, RunThroughflow runs the
 * solver in the case folder, and ReadPltFile then fills the plt* fields exposed by the properties.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Melmedex.TurboSystem.AFDCore
{
	/// <summary>
	/// Summary description for throughflow.
	/// </summary>
	internal partial class throughflow
	{
		#region Variables

		/*	Arrays sized to accommodate
		*		3 blade rows
		*	5 blade elements
		*/

		private string airTitle;
		/// <summary>
		/// Run-condition values parsed from the third line of the file read by ReadAorFile, kept in
		/// file order; the analysis branch of WriteAirFile writes them back in that same order.
		/// </summary>
		private float airRevs;
		private float airStagT;
		private float airStagP;
		private float airAlphaIn;
		private float airTurb1;
		private float airTurb2;
		private float airCp;
		private float airRgas;
		private float airQ;
		private int airIbleed;
		private int airJbleed;
		private float airGal;
		private float airCf;
		/// <summary>
		/// Calculation option flags, read as integers from the options line.
		/// </summary>
		private int airNtype;
		private int airIangle;
		/// <summary>
		/// Plane flag per blade row, where 0 ends the row list; it has four slots so that after
		/// three rows a terminating 0 still fits. The generated design uses 5, 7 and 9 for the
		/// three row kinds.
		/// </summary>
		private int[] airBplane;
		private int[] airNloss; // Number of blade elements per row
		/// <summary>
		/// Per-row loss and design options, indexed by row (three slots).
		/// </summary>
		private int[] airNdm;
		private float[] airAwb;
		private float[] airAddev;
		private float[] airPldFac;
		private int[] airNbldes;
		private float[] airTcbySp;
		private float[] airCH;
		/// <summary>
		/// Element arrays are indexed [row, element] with three rows and five elements from hub to
		/// casing.
		/// </summary>
		private float[,] airRatLE; // Fraction of axial chord for leading edge
		private float[,] airRatTE; // Fraction of axial chord for trailing edge
		private float[,] airBet1B; // Blade leading edge angle
		private float[,] airBet2B; // Blade trailing edge angle
		private float[,] airChord;// Actual chord not axial chord
		private float[,] airToverC;
		private float[,] airXfChrd;
		private float[,] airRLE;
		private float[,] airBIncSS; // Blade incidience for suction side
		/// <summary>
		/// Used only by the geometry-driven branch of WriteAirFile; airRela is supplied from
		/// outside through the AirRela property and stays zero unless set.
		/// </summary>
		private float[,] airDInc;
		private float[,] airRela;
		private float[,] airAxChrd;
		/// <summary>
		/// Final case values parsed after the row blocks; airIQ1 and airIQ2 are parsed as integers
		/// and stored as floats.
		/// </summary>
		private float airFmtot;
		private float airIQ1;
		private float airIQ2;
		private float airQfunc;
		private float airQrelax;
		/// <summary>
		/// Five entries, set and read only through AirLoadParam.
		/// </summary>
		private float[] airLoadParam;
		private control	ctrl;
		/// <summary>
		/// Folder added to the native DLL search path by RunThroughflow and holding the executable
		/// RunSC90 starts.
		/// </summary>
		private string appPath;	// For start of throughlow process

		/// <summary>
		/// Result arrays are indexed [plane 0..11, element 0..5]; duct planes fill six elements and
		/// blade planes five, so column 5 is set only on duct planes.
		/// </summary>
		private	float[,] pltXF;
		private	float[,] pltRF;
		private	float[,] pltFspan;
		private	float[,] pltC;
		private	float[,] pltCax;
		private	float[,] pltCrad;
		private	float[,] pltCw;
		private	float[,] pltMn;
		private	float[,] pltAlpha;
		private	float[,] pltPt;
		private	float[,] pltPs;
		private	float[,] pltTt;
		private	float[,] pltTs;
		private	float[,] pltBetaBlade;
		private	float[,] pltInc;
		private	float[,] pltU;
		private	float[,] pltPrel;
		private	float[,] pltTrel;
		private	float[,] pltBeta;
		private	float[,] pltMrel;
		private	float[,] pltDeHal;
		private	float[,] pltDeq;
		private	float[,] pltDf;
		private	float[,] pltDevn;
		private	float[,] pltLoss;
		private	float[,] pltLoad;
		private	float[,] pltPhi;
		private	float[,] pltEta;
		/// <summary>
		/// pltFlow, pltPrc, pltEtaAd, pltEtaPol and an initial pltPower come from the results line;
		/// the rest are parsed from the OGV line or derived at the end of ReadPltFile.
		/// </summary>
		private float pltFlow;
		private float pltPrc;
		private float pltEtaAd;
		private float pltEtaPol;
		private float pltEtaTT;
		private float pltEtaTS;
		private float pltEtaTSPipe;
		private float pltPower;
		private float pltTorque;
		private float pltPdyn;
		private float pltPdynPipe;
		private float pltPhiMean;
		private float pltPhiHub;
		private float pltForceRot;
		private float pltTorqueRot;
		private float pltForceOGV;
		private float pltTorqueOGV;

		#endregion	// Variables

		#region Functions

		/// <summary>
		/// Adds a folder to the process's native DLL search path, so the solver library is looked
		/// up in appPath when VB_SC90CDU is first called.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern bool SetDllDirectory(string pathName);
		/// <summary>
		/// Native solver entry point; two arguments are raw int pointers, which is why callers must
		/// be unsafe. ZCODE is an output code.
		/// </summary>
		[DllImport("sc90c68.dll")]
		internal unsafe static extern void VB_SC90CDU (ref int IFP,
			int *LFP,int *UOptions,ref int LU,out int ZCODE);		


		/*	Read the Miller Wright design system data file and
		*	pull the required information.
		*/
		internal void ReadAorFile(string filename)
		{
			using FileStream aorStream = new FileStream(filename,FileMode.Open,FileAccess.Read);
			using StreamReader aorFile = new StreamReader(aorStream);	// stream to read the file
			// en-US fixes '.' as the decimal separator whatever the machine's culture, so files
			// read the same on every system.
			IFormatProvider format = new CultureInfo("en-US");	// To read decimal points
			// Scratch list reused for every line; it is cleared before each line is tokenized.
			ArrayList aorData = new ArrayList();

			// Read title
			airTitle = aorFile.ReadLine();

			// Skip comment lines
			aorFile.ReadLine();

			// Read run conditions
			string[] aorDataRaw = aorFile.ReadLine().Split(null);
			// Split(null) splits on any whitespace, so runs of spaces yield empty strings that
			// this filter drops. For example "  1500   288.15" splits to "", "", "1500", "", "",
			// "288.15" and leaves "1500" and "288.15".
			aorData.Clear();
			foreach (string item in aorDataRaw)
			{
				if (item.Length > 0)
				{
					aorData.Add(item);
				}
			}
			// Values are taken by fixed token position; a line with fewer than 13 tokens makes the
			// ArrayList indexer throw ArgumentOutOfRangeException, and a malformed number makes
			// Parse throw FormatException.
			airRevs     = float.Parse(aorData[0].ToString(),format); 
			airStagT    = float.Parse(aorData[1].ToString(),format);
			airStagP    = float.Parse(aorData[2].ToString(),format);
			airAlphaIn  = float.Parse(aorData[3].ToString(),format);
			airTurb1    = float.Parse(aorData[4].ToString(),format);
			airTurb2    = float.Parse(aorData[5].ToString(),format);
			airCp       = float.Parse(aorData[6].ToString(),format);
			airRgas     = float.Parse(aorData[7].ToString(),format);
			airQ        = float.Parse(aorData[8].ToString(),format);
			// These positions use int.Parse with default integer style, so a token such as "1.0"
			// fails here.
			airIbleed   = int.Parse(aorData[9].ToString(),format);
			airJbleed   = int.Parse(aorData[10].ToString(),format);
			airGal      = float.Parse(aorData[11].ToString(),format);
			airCf       = float.Parse(aorData[12].ToString(),format);

			// Skip comment lines
			aorFile.ReadLine();

			// Read calculation options
			aorDataRaw = aorFile.ReadLine().Split(null);
			aorData.Clear();
			foreach (string item in aorDataRaw)
			{
				if (item.Length > 0)
				{
					aorData.Add(item);
				}
			}
			// Only the first two tokens of the options line are used.
			airNtype    = int.Parse(aorData[0].ToString(),format);
			airIangle   = int.Parse(aorData[1].ToString(),format);

			// Read the airfoil information for 4 rows
			for (int airIndex=0;airIndex<4;airIndex++)
			{
				// skip comment
				aorFile.ReadLine();

				// Read airfoil type
				aorDataRaw = aorFile.ReadLine().Split(null);
				aorData.Clear();
				foreach (string item in aorDataRaw)
				{
					if (item.Length > 0)
					{
						aorData.Add(item);
					}
				}
				// Each row block starts with this flag; a 0 ends the row list before any further
				// lines of that block are read.
				airBplane[airIndex] = int.Parse(aorData[0].ToString(),format);

				// If zero indicates no additional airfoil rows and exits loop
				if (airBplane[airIndex] == 0) { break; }

				// Skip comment lines
				aorFile.ReadLine();

				// Read blade loss model options
				aorDataRaw = aorFile.ReadLine().Split(null);
				aorData.Clear();
				foreach (string item in aorDataRaw)
				{
					if (item.Length > 0)
					{
						aorData.Add(item);
					}
				}
				// airNloss also sets how many element lines follow for this row.
				airNloss[airIndex]   = int.Parse(aorData[0].ToString(),format);
				airNdm[airIndex]     = int.Parse(aorData[1].ToString(),format);
				airAwb[airIndex]     = float.Parse(aorData[2].ToString(),format);
				airAddev[airIndex]   = float.Parse(aorData[3].ToString(),format);
				airPldFac[airIndex]  = float.Parse(aorData[4].ToString(),format);

				// Skip comment lines
				aorFile.ReadLine();

				// Read airfoil design options
				aorDataRaw = aorFile.ReadLine().Split(null);
				aorData.Clear();
				foreach (string item in aorDataRaw)
				{
					if (item.Length > 0)
					{
						aorData.Add(item);
					}
				}
				// Blade count and the ratio on the same line.
				airNbldes[airIndex] = int.Parse(aorData[0].ToString(),format);
				airTcbySp[airIndex] = float.Parse(aorData[1].ToString(),format);

				// Skip comment lines!
				aorFile.ReadLine();

				// Read blade element design values
				for (int airLoop=0; airLoop<airNloss[airIndex]; airLoop++)
				{
					// One line per blade element, airNloss[row] lines in all, each holding at
					// least nine tokens.
					aorDataRaw = aorFile.ReadLine().Split(null);
					aorData.Clear();
					foreach (string item in aorDataRaw)
					{
						if (item.Length > 0)
						{
							aorData.Add(item);
						}
					}
					airRatLE[airIndex,airLoop]   = float.Parse(aorData[0].ToString(),format);
					airRatTE[airIndex,airLoop]   = float.Parse(aorData[1].ToString(),format);
					airBet1B[airIndex,airLoop]   = float.Parse(aorData[2].ToString(),format);
					airBet2B[airIndex,airLoop]   = float.Parse(aorData[3].ToString(),format);
					airChord[airIndex,airLoop]   = float.Parse(aorData[4].ToString(),format);
					airToverC[airIndex,airLoop]  = float.Parse(aorData[5].ToString(),format);
					// Token 6 is not parsed, though it must still be present because tokens 7 and
					// 8 are read; the value is fixed at 0.3, the same constant the generated
					// design uses.
					airXfChrd[airIndex,airLoop]  = 0.3f;
					airRLE[airIndex,airLoop]     = float.Parse(aorData[7].ToString(),format);
					airBIncSS[airIndex,airLoop]  = float.Parse(aorData[8].ToString(),format);
				}
			}
			

			// Read the remaining data
			aorFile.ReadLine();	// skip comment lines!
			aorDataRaw = aorFile.ReadLine().Split(null);
			aorData.Clear();
			foreach (string item in aorDataRaw)
			{
				if (item.Length > 0)
				{
					aorData.Add(item);
				}
			}
			// Line after the last row block: flow and the iteration settings.
			airFmtot    = float.Parse(aorData[0].ToString(),format);
			airIQ1      = int.Parse(aorData[1].ToString(),format);
			airIQ2      = int.Parse(aorData[2].ToString(),format);
			airQfunc    = float.Parse(aorData[3].ToString(),format);
			airQrelax   = float.Parse(aorData[4].ToString(),format);

			// Setting CH values
			for (int count=0;count<12;count++)
			{
				// All twelve CH values are set to 1 regardless of the file's contents;
				// WriteAirFile writes these twelve values back.
				airCH[count] = 1;
			}

			// Explicit closes; the using declarations dispose the reader and stream again when the
			// method ends.
			aorFile.Close();
			aorStream.Close();

		}	// End of ReadAorFile


		// Write out .air file
		internal void WriteAirFile(string filename, aerodynamics aero, geometry geom, bool analysisMode)
		{

			// en-US keeps '.' as the decimal separator in everything written.
			IFormatProvider format = new CultureInfo("en-US");	// To write decimal points
			FileStream airStream;
			StreamWriter airFile;	// stream to read the file
			int airFirstPlane;
			int airSecondPlane;
			int airThirdPlane;

			// Analysis mode echoes the values held from ReadAorFile; otherwise the rows are built
			// from the geometry and aerodynamics objects with fixed defaults for the remaining
			// options.
			if (analysisMode)
			{
				// Open File
				airStream = new FileStream(filename,FileMode.Create,FileAccess.Write);
				airFile = new StreamWriter(airStream);

				// Write Title
				airFile.WriteLine(airTitle);



				// Write comment line
				airFile.WriteLine(@"C REVS   STAGT    STAGP  "
					+ "ALPHA1 TURB1 TURB2   CP   Rgas     Q IBLEED JBLEED GAL   CF");

				// Write Case Data
				airFile.WriteLine(string.Format(format,"{0:0.###}",airRevs)			+ "\t"
					+ string.Format(format,"{0:0.###}",airStagT)			+ "\t"
					+ string.Format(format,"{0:0.###}",airStagP)			+ "\t"
					+ string.Format(format,"{0:0.###}",airAlphaIn)			+ "\t"
					+ string.Format(format,"{0:0.###}",airTurb1)			+ "\t"
					+ string.Format(format,"{0:0.###}",airTurb2)			+ "\t"
					+ string.Format(format,"{0:0.###}",airCp)				+ "\t"
					+ string.Format(format,"{0:0.###}",airRgas)				+ "\t"
					+ string.Format(format,"{0:0.###}",airQ)				+ "\t"
					+ string.Format(format,"{0:0}",airIbleed)				+ "\t"
					+ string.Format(format,"{0:0}",airJbleed)				+ "\t"
					+ string.Format(format,"{0:0.###}",airGal)				+ "\t"
					+ string.Format(format,"{0:0.###}",airCf));

				// Comment line followed by the two option flags, tab-separated.
				airFile.WriteLine(@"C NTYPE IANGLE");
				airFile.WriteLine(string.Format(format,"{0:0}",airNtype)		+ "\t"
					+ string.Format(format,"{0:0}",airIangle));

				// Write Airfoil Design Data
				for (airFirstPlane=0;airFirstPlane<4;airFirstPlane++)
				{
					// Write comment
					airFile.WriteLine("C I");
					// The flag is written before the break test so that the terminating 0 itself
					// appears in the file.
					airFile.WriteLine(string.Format(format,"{0:0}",airBplane[airFirstPlane]));
					if (airBplane[airFirstPlane] == 0) { break; }

					// Write comment
					airFile.WriteLine(@"C NLOSS  NDM   AWB     ADDEV   PLDFAC");

					// Write data
					airFile.WriteLine(string.Format(format,"{0:0}",airNloss[airFirstPlane])			+ "\t"
						+ string.Format(format,"{0:0}",airNdm[airFirstPlane])				+ "\t"
						+ string.Format(format,"{0:0.###}",airAwb[airFirstPlane])			+ "\t"
						+ string.Format(format,"{0:0.###}",airAddev[airFirstPlane])			+ "\t"
						+ string.Format(format,"{0:0.###}",airPldFac[airFirstPlane]));

					// Write comment
					airFile.WriteLine(@"C NBLDES TCBYSP");

					// Write data
					airFile.WriteLine(string.Format(format,"{0:0}",airNbldes[airFirstPlane])			+ "\t"
						+ string.Format(format,"{0:0.###}",airTcbySp[airFirstPlane]));

					// Write comment
					airFile.WriteLine(@"C RATLE   RATTE   BET1B   BET2B   CHORD    TOVERC    XFCHRD    RLE     BINCSS");

					// Write airfoil blade element data
					for (airSecondPlane=0;airSecondPlane<5;airSecondPlane++)
					{
						// Five element lines are always written, regardless of airNloss; elements
						// not filled by ReadAorFile keep the constructor's zeros. "0.########"
						// prints up to eight decimals without trailing zeros.
						airFile.WriteLine(string.Format(format,"{0:0.########}",airRatLE[airFirstPlane,airSecondPlane])			+ "\t"
							+ string.Format(format,"{0:0.########}",airRatTE[airFirstPlane,airSecondPlane])				+ "\t"
							+ string.Format(format,"{0:0.########}",airBet1B[airFirstPlane,airSecondPlane])				+ "\t"
							+ string.Format(format,"{0:0.########}",airBet2B[airFirstPlane,airSecondPlane])				+ "\t"
							+ string.Format(format,"{0:0.########}",airChord[airFirstPlane,airSecondPlane])				+ "\t"
							+ string.Format(format,"{0:0.########}",airToverC[airFirstPlane,airSecondPlane])				+ "\t"
							+ string.Format(format,"{0:0.########}",airXfChrd[airFirstPlane,airSecondPlane])				+ "\t"
							+ string.Format(format,"{0:0.########}",airRLE[airFirstPlane,airSecondPlane])				+ "\t"
							+ string.Format(format,"{0:0.########}",airBIncSS[airFirstPlane,airSecondPlane]));
					}
				}

				// Write comment line
				airFile.WriteLine(@"C  FLOW  IQ1 IQ2 QFUNC QRELAX");

				// Write final case data
				airFile.WriteLine(string.Format(format,"{0:0.###}",airFmtot)		+ "\t"
					+ string.Format(format,"{0:0.###}",airIQ1)			+ "\t"
					+ string.Format(format,"{0:0.###}",airIQ2)			+ "\t"
					+ string.Format(format,"{0:0.###}",airQfunc)		+ "\t"
					+ string.Format(format,"{0:0.###}",airQrelax));

				// Write CH values
				airFile.WriteLine(@"C CH VALUES");
				// Eleven values followed by tabs, then the twelfth with a line end, so all twelve
				// CH values share one line; format "0" rounds to whole numbers.
				for (airThirdPlane=0;airThirdPlane<11;airThirdPlane++)
				{
					airFile.Write(string.Format(format,"{0:0}",airCH[airThirdPlane]) + "\t");
				}
				airFile.WriteLine(string.Format(format,"{0:0}",airCH[11]));
			
				// Flush must precede closing the stream: closing the FileStream directly does not
				// empty the StreamWriter's buffer, so skipping the flush would lose buffered text.
				airFile.Flush();
				airStream.Close();

			}
			else
			{

				// The geometry-driven branch first fills the air* element arrays, then writes them
				// together with fixed option values.
				airStream = new FileStream(filename,FileMode.Create,FileAccess.Write);
				airFile = new StreamWriter(airStream);

				// airFirstPlane serves as the next free row slot while the rows are built.
				airFirstPlane = 0;
				// Radii are half of OuterDiameter times a ratio. With OuterDiameter 1.0 and
				// HTRInlet 0.4, Hub is 0.2 and Casing 0.5; Shroud uses HTROutlet the same way.
				double Hub = geom.OuterDiameter * geom.HTRInlet / 2;
				double Shroud = geom.OuterDiameter * geom.HTROutlet / 2;
				double Casing = geom.OuterDiameter / 2;
				
				// Rows are packed in order IGV, rotor, OGV, each taking the next free slot, and a
				// 0 flag follows the last. With both vanes present the slots hold 5, 7, 9 and 0,
				// which uses all four airBplane entries.
				if (geom.IGV)
				{
					airBplane[airFirstPlane] = 5;
					airNbldes[airFirstPlane] = geom.VanesIGV;
					for(airSecondPlane=0;airSecondPlane < 5;airSecondPlane++)
					{
						airDInc[airFirstPlane,airSecondPlane] = 0;
						airBIncSS[airFirstPlane,airSecondPlane] = 0;
						// Elements are spaced evenly from Hub to Casing at Hub + (Casing −
						// Hub)·i/4; with Hub 0.2 and Casing 0.5 that gives 0.2, 0.275, 0.35, 0.425
						// and 0.5. For this row the leading and trailing edges share the same
						// radii.
						airRatLE[airFirstPlane,airSecondPlane] = (float)(Hub + (Casing - Hub)*airSecondPlane/4.0);
						airRatTE[airFirstPlane,airSecondPlane] = (float)(Hub + (Casing - Hub)*airSecondPlane/4.0);
						airToverC[airFirstPlane,airSecondPlane] = 0.08f;
						airXfChrd[airFirstPlane,airSecondPlane] = 0.3f;
						// Axial chord is stored negative: −(BladeHtIGV/RatioIGV) scaled by a
						// factor that runs linearly from 1 at element 0 to TrimIGV at element 4.
						// With TrimIGV 1.2, element 2 gets 1 + 0.25·2·0.2 = 1.1.
						airAxChrd[airFirstPlane,airSecondPlane] = -1f * (geom.BladeHtIGV/geom.RatioIGV) * (1f + 0.25f * airSecondPlane * (geom.TrimIGV - 1f));
						// Because the axial chord is negative, the leading negation makes RLE
						// positive: 0.06·|axial chord|·t/c. For an axial chord of −0.05 and t/c
						// 0.08 that is 0.00024.
						airRLE[airFirstPlane,airSecondPlane] = -1 * airAxChrd[airFirstPlane,airSecondPlane] * airToverC[airFirstPlane,airSecondPlane] * 0.06f;
					}
					airFirstPlane++;
				}

				// The rotor row is always present and takes the slot after the IGV, or slot 0 when
				// there is none.
				airBplane[airFirstPlane] = 7;

				airNbldes[airFirstPlane] = geom.VanesRotor;
				for (airThirdPlane=0; airThirdPlane < 5; airThirdPlane++)
				{
					airDInc[airFirstPlane,airThirdPlane] = 0;
					airBIncSS[airFirstPlane,airThirdPlane] = 0;
					// Rotor leading edges span Hub to Casing, while trailing edges span Shroud to
					// Casing.
					airRatLE[airFirstPlane,airThirdPlane] = (float)(Hub + (Casing - Hub)*airThirdPlane/4.0);
					airRatTE[airFirstPlane,airThirdPlane] = (float)(Shroud + (Casing - Shroud)*airThirdPlane/4.0);
					// Thickness ratio varies linearly with the normalised radius r' =
					// 2r/OuterDiameter: [0.03(r' − HTRInlet) + 0.08(1 − r')] / (1 − HTRInlet). At
					// the hub, where r' equals HTRInlet, this gives 0.08; at the casing, where r'
					// is 1, it gives 0.03.
					airToverC[airFirstPlane,airThirdPlane]	= 0.03f*(2f*airRatLE[airFirstPlane,airThirdPlane]/geom.OuterDiameter - geom.HTRInlet) + 0.08f*(1f - 2f*airRatLE[airFirstPlane,airThirdPlane]/geom.OuterDiameter);
					// This division completes the normalisation begun on the previous line; an
					// HTRInlet of 1 makes the divisor zero.
					airToverC[airFirstPlane,airThirdPlane]	= airToverC[airFirstPlane,airThirdPlane] / (1f - geom.HTRInlet);
					airXfChrd[airFirstPlane,airThirdPlane] = 0.3f;
					// Same chord law as the IGV, using the rotor height, ratio and trim.
					airAxChrd[airFirstPlane,airThirdPlane] = -1f * (geom.BladeHt/geom.RatioRotor) * (1f + 0.25f * airThirdPlane * (geom.TrimRotor - 1f));
					airRLE[airFirstPlane,airThirdPlane] = -1f * airAxChrd[airFirstPlane,airThirdPlane] * airToverC[airFirstPlane,airThirdPlane] * 0.06f;
				}

				airFirstPlane++;

				// OGV row: flag 9, with both edges spanning Shroud to Casing.
				if (geom.OGV)
				{
					airBplane[airFirstPlane] = 9;
					airNbldes[airFirstPlane] = geom.VanesOGV;
					for(int fourthPlane=0;fourthPlane<5;fourthPlane++)
					{
						airDInc[airFirstPlane,fourthPlane] = 0;
						airBIncSS[airFirstPlane,fourthPlane] = 0;
						airRatLE[airFirstPlane,fourthPlane] = (float)(Shroud + (Casing - Shroud)*fourthPlane/4.0);
						airRatTE[airFirstPlane,fourthPlane] = (float)(Shroud + (Casing - Shroud)*fourthPlane/4.0);
						airToverC[airFirstPlane,fourthPlane] = 0.08f;
						airXfChrd[airFirstPlane,fourthPlane] = 0.3f;
						airAxChrd[airFirstPlane,fourthPlane] = -1f * (geom.BladeHtOGV/geom.RatioOGV) * (1f + 0.25f * fourthPlane * (geom.TrimOGV - 1f));
						airRLE[airFirstPlane,fourthPlane] = -1 * airAxChrd[airFirstPlane,fourthPlane] * airToverC[airFirstPlane,fourthPlane] * 0.06f;
					}
					airFirstPlane++;
				}

				// Terminating flag in the slot after the last row; with neither vane row present
				// this is slot 1.
				airBplane[airFirstPlane] = 0;


				// The file was just created with FileMode.Create, so the stream is already at
				// position 0.
				airFile.BaseStream.Seek(0, SeekOrigin.Begin);
				// Fixed title line, in place of the title that the analysis branch echoes.
				airFile.WriteLine(@"Fan Design using Miller and Wright correlations");

				airFile.WriteLine("C\tREVS\tSTAGT\tSTAGP\tALPHA1\tTURB1\tTURB2\tCP\tRgas\tQ\tIBLEED\tJBLEED\tGAL\tCF");
				// Each data line starts with a tab. Pin is divided by 1000 here, matching the
				// factor of 1000 that the plt readers apply to pressures. The inlet angle is
				// written as 0, both turbulence values as 5, and the last five fields as 0.
				airFile.WriteLine("\t" 
					+ string.Format(format,"{0:0.###}",aero.Omega)	+ "\t"
					+ string.Format(format,"{0:0.###}",aero.Tin)	+ "\t"
					+ string.Format(format,"{0:0.###}",aero.Pin/1000.0)	+ "\t0\t5\t5\t"
					+ string.Format(format,"{0:0.###}",aero.Cp)	+ "\t"
					+ string.Format(format,"{0:0.###}",aero.RGas)	+ "\t0\t0\t0\t0\t0");

				airFile.WriteLine("C\tNTYPE\tIANGLE");
				// Fixed option values: NTYPE 10 and IANGLE 2.
				airFile.WriteLine("\t10\t2");

				// Rows are written up to and including the first 0 flag, as in the analysis
				// branch.
				for (airFirstPlane=0;airFirstPlane<4;airFirstPlane++)
				{
					airFile.WriteLine("C\tI");
					airFile.WriteLine("\t" + string.Format(format,"{0:0}",airBplane[airFirstPlane]));
					if (airBplane[airFirstPlane] == 0) { break; }
					airFile.WriteLine("C\tNLOSS\tNDM\tAWB\tADDEV\tPLDFAC");
					// Fixed loss options for every generated row: five elements and NDM 27.
					airFile.WriteLine("\t5\t27\t0\t0\t1");
					airFile.WriteLine("C\tNBLDES\tTCBYSP");
					// TCBYSP is written as 0.
					airFile.WriteLine("\t"
						+ string.Format(format,"{0:0}",airNbldes[airFirstPlane])	+ "\t0");
					// Here the column set differs from the analysis branch: DINC, RELA and AXCHRD
					// replace BET1B, BET2B and CHORD.
					airFile.WriteLine("C\tRATLE\tRATTE\tDINC\tBINCSS\tRELA\tTOVERC\tXFCHRD\tRLE\tAXCHRD");
				
					for (airSecondPlane=0;airSecondPlane<5;airSecondPlane++)
					{
						// RELA values come from the AirRela setter and are zero unless a caller
						// has set them.
						airFile.WriteLine("\t" 
							+ string.Format(format,"{0:0.########}",airRatLE[airFirstPlane,airSecondPlane])	+ "\t"
							+ string.Format(format,"{0:0.########}",airRatTE[airFirstPlane,airSecondPlane])	+ "\t"
							+ string.Format(format,"{0:0.########}",airDInc[airFirstPlane,airSecondPlane])	+ "\t"
							+ string.Format(format,"{0:0.########}",airBIncSS[airFirstPlane,airSecondPlane])+ "\t"
							+ string.Format(format,"{0:0.########}",airRela[airFirstPlane,airSecondPlane])+ "\t"
							+ string.Format(format,"{0:0.########}",airToverC[airFirstPlane,airSecondPlane])+ "\t"
							+ string.Format(format,"{0:0.########}",airXfChrd[airFirstPlane,airSecondPlane])+ "\t"
							+ string.Format(format,"{0:0.########}",airRLE[airFirstPlane,airSecondPlane]) + "\t"
							+ string.Format(format,"{0:0.########}",airAxChrd[airFirstPlane,airSecondPlane]));
					}
				}

				airFile.WriteLine("C\tFLOW\tIQ1\tIQ2\tQFUNC\tQRELAX");
				airFile.WriteLine("\t"
					+ string.Format(format,"{0:0.###}",aero.Flow)		+ "\t1\t1\t0\t0");
				airFile.WriteLine("C\tCH VALUES");
				// Count-times-value form for the twelve CH entries, which the analysis branch
				// writes out one by one.
				airFile.WriteLine("\t12*1");
				airFile.Flush();
				airStream.Close();

			}
			
		}	// End of WriteAirFile


		// Read pltFile
		internal void ReadPltFile(string filename, aerodynamics aero, geometry geom)
		{
			// Reads a solver result file laid out as three header lines, twelve plane blocks,
			// echoed input rows and then summary lines. The line skips depend on geom.IGV and
			// geom.OGV matching the rows sent to the solver.
			ArrayList pltData = new ArrayList();
			using FileStream pltStream = new FileStream(filename,FileMode.Open,FileAccess.Read);
			using StreamReader pltFile = new StreamReader(pltStream);
			IFormatProvider format = new CultureInfo("en-US");

			// Three header lines precede the first plane block.
			pltFile.ReadLine();
			pltFile.ReadLine();
			pltFile.ReadLine();

			// Each plane block consists of a comment line and a plane line whose second token is
			// the plane flag, followed by exactly eight more lines. Every reader, and SkipPlane,
			// consumes those eight lines, which keeps the next plane aligned. The loop index
			// becomes the plane row m in the plt arrays.
			for (int index = 0; index < 12; index++)
			{
				// skip comment line
				pltFile.ReadLine();

				// read plane line
				string[] pltDataRaw = pltFile.ReadLine().Split(null);
				pltData.Clear();
				foreach (string item in pltDataRaw)
				{
					if (item.Length > 0)
					{
						pltData.Add(item);
					}
				}

				// read paramter based on plane flag
				switch (int.Parse(pltData[1].ToString(),format))
				{
					// Flag 0 is a duct plane with six element lines.
					case 0:
					{
						ReadDuct(index,pltFile);
						break;
					}
					case 1:
					{
						ReadStatorLE(index,pltFile);
						break;
					}
					case 3:
					{
						ReadStatorTE(index,pltFile);
						break;
					}
					case 6:
					{
						ReadRotorLE(index,pltFile);
						break;
					}
					case 8:
					{
						ReadRotorTE(index,pltFile);
						break;
					}
					// Any other flag is skipped without storing anything, so the arrays keep their
					// previous values for that plane.
					default:
					{
						SkipPlane(pltFile);
						break;
					}
				}
			}

			// skip summary line
			pltFile.ReadLine();

			// skip input planes
			if (geom.IGV)
			{
				// Echo of the IGV input row: three lines, then five element lines, present only
				// when an IGV row was written.
				pltFile.ReadLine();
				pltFile.ReadLine();
				pltFile.ReadLine();
				for (int index = 0; index < 5; index++)
				{
					pltFile.ReadLine();
				}
			}

			// The rotor input row is always echoed in the same eight-line form.
			pltFile.ReadLine();
			pltFile.ReadLine();
			pltFile.ReadLine();

			for (int index = 0; index < 5; index++)
			{
				pltFile.ReadLine();
			}

			// skip input planes
			if (geom.OGV)
			{
				pltFile.ReadLine();
				pltFile.ReadLine();
				pltFile.ReadLine();
				for (int index1 = 0; index1 < 5; index1++)
				{
					pltFile.ReadLine();
				}
			}

			// skip blank and comment line
			pltFile.ReadLine();
			pltFile.ReadLine();

			// An extra duct exit line appears except when there is an IGV without an OGV.
			if ((geom.OGV) || (! geom.IGV))
			{
				// skip duct exit plane
				pltFile.ReadLine();
			}

			// skip comments
			pltFile.ReadLine();
			pltFile.ReadLine();

			// read results line
			string[] pltDataRaw1 = pltFile.ReadLine().Split(null);
			pltData.Clear();
			foreach (string item in pltDataRaw1)
			{
				if (item.Length > 0)
				{
					pltData.Add(item);
				}
			}
			// Results line, taken by token position; the pltPower parsed here is replaced by the
			// derived value below.
			pltFlow	= float.Parse(pltData[0].ToString(),format);
			pltPrc	= float.Parse(pltData[1].ToString(),format);
			pltEtaAd= float.Parse(pltData[2].ToString(),format);
			pltEtaPol = float.Parse(pltData[3].ToString(),format);
			pltPower= float.Parse(pltData[4].ToString(),format);

			// A force and torque line follows only when there is an OGV; token 0 of that line is
			// skipped.
			if (geom.OGV)
			{
				pltFile.ReadLine();
				pltFile.ReadLine();
				pltFile.ReadLine();

				string[] pltDataRaw2 = pltFile.ReadLine().Split(null);
				pltData.Clear();
				foreach (string item in pltDataRaw2)
				{
					if (item.Length > 0)
					{
						pltData.Add(item);
					}
				}
				pltForceRot	= float.Parse(pltData[1].ToString(),format);
				pltTorqueRot = float.Parse(pltData[2].ToString(),format);
				pltForceOGV = float.Parse(pltData[3].ToString(),format);
				pltTorqueOGV = float.Parse(pltData[4].ToString(),format);
			}

			// Finish pltFile process
			pltFile.Close();
			pltStream.Close();

			// Calculate additional parameters for throughflow process
			pltPower	= (pltPt[11,5]-aero.Pin)*pltFlow/(aero.Rho*pltEtaAd);
			// Omega is divided by 60 and multiplied by 2π, so it is treated as revolutions per
			// minute. At 1500 this gives 157.08 and a torque of 2083.3/157.08 ≈ 13.26.
			pltTorque	= (float)(pltPower/(2.0*Math.PI*aero.Omega/60.0));
			// Dynamic pressure 0.5·Rho·Cax² at the same exit cell used for power.
			pltPdyn		= (float)(0.5*aero.Rho*pltCax[11,5]*(pltCax[11,5]));
			// Scaled by (1 − HTROutlet²)²; with HTROutlet 0.4 the factor is 0.84² = 0.7056.
			pltPdynPipe = (float)(pltPdyn*(1.0-geom.HTROutlet*geom.HTROutlet)*(1.0-geom.HTROutlet*geom.HTROutlet));
			// A DeltaP of zero makes the two ratios below divide by zero.
			pltEtaTT	= (float)(pltFlow*aero.DeltaP/(aero.Rho*pltPower));
			pltEtaTS	= pltEtaTT*(aero.DeltaP-pltPdyn)/aero.DeltaP;
			pltEtaTSPipe= pltEtaTT*(aero.DeltaP-pltPdynPipe)/aero.DeltaP;
			// Flow coefficients at plane 5, using element 2 for the mean and element 0 for the
			// hub. pltU is filled only by the rotor readers, so unless plane 5 is a rotor plane
			// the divisor is still 0.
			pltPhiMean	= pltCax[5,2]/pltU[5,2];
			pltPhiHub	= pltCax[5,0]/pltU[5,0];
			// Loading at plane 6 from the Pt rise between planes 5 and 6, divided by
			// Rho·EtaAd·U₆². These two cells replace whatever ReadStatorTE may have stored there.
			pltLoad[6,2]= ((pltPt[6,2]-pltPt[5,2])/(aero.Rho*pltEtaAd*pltU[6,2]*pltU[6,2]));
			pltLoad[6,0]= ((pltPt[6,0]-pltPt[5,0])/(aero.Rho*pltEtaAd*pltU[6,0]*pltU[6,0]));
		}	// End of ReadPltFile


		// Read plt Duct Exit Plane Data
		private void ReadDuct(int m, StreamReader pltStream)
		{
			// Consumes the eight lines after a duct plane's flag line: a comment line, six element
			// lines and a blank line. Token 0 of each element line is not stored.
			ArrayList pltData = new ArrayList();
			IFormatProvider format = new CultureInfo("en-US");

			// skip comment line
			pltStream.ReadLine();

			for (int index = 0; index < 6; index++)
			{
				string[] pltDataRaw = pltStream.ReadLine().Split(null);
				pltData.Clear();
				foreach (string item in pltDataRaw)
				{
					if (item.Length > 0)
					{
						pltData.Add(item);
					}
				}
				pltXF		[m,index] = float.Parse(pltData[1].ToString(),format);
				pltRF		[m,index] = float.Parse(pltData[2].ToString(),format);
				pltFspan  	[m,index] = float.Parse(pltData[3].ToString(),format);
				pltC		[m,index] = float.Parse(pltData[4].ToString(),format);
				pltCax		[m,index] = float.Parse(pltData[5].ToString(),format);
				pltCrad		[m,index] = float.Parse(pltData[6].ToString(),format);
				pltCw		[m,index] = float.Parse(pltData[7].ToString(),format);
				pltMn		[m,index] = float.Parse(pltData[8].ToString(),format);
				pltAlpha	[m,index] = float.Parse(pltData[9].ToString(),format);
				// Pressures are multiplied by 1000 on reading, mirroring the division by 1000
				// applied to Pin when the design input is written.
				pltPt		[m,index] = (float)(float.Parse(pltData[10].ToString(),format)*1000.0);
				pltPs		[m,index] = (float)(float.Parse(pltData[11].ToString(),format)*1000.0);
				pltTt		[m,index] = float.Parse(pltData[12].ToString(),format);
				pltTs		[m,index] = float.Parse(pltData[13].ToString(),format);
			}

			// skip planes blank line
			pltStream.ReadLine();
		}

		// Read plt data
		private void ReadStatorLE(int m, StreamReader pltStream)
		{
			// Stator leading-edge layout, which uses sixteen tokens per element line; blade angle
			// and incidence follow the flow columns.
			ArrayList pltData = new ArrayList();
			IFormatProvider format = new CultureInfo("en-US");

			// skip comment line
			pltStream.ReadLine();

			for (int index = 0; index < 5; index++)
			{
				string[] pltDataRaw = pltStream.ReadLine().Split(null);
				pltData.Clear();
				foreach (string item in pltDataRaw)
				{
					if (item.Length > 0)
					{
						pltData.Add(item);
					}
				}
				pltXF		[m,index] = float.Parse(pltData[1].ToString(),format);
				pltRF		[m,index] = float.Parse(pltData[2].ToString(),format);
				pltFspan  	[m,index] = float.Parse(pltData[3].ToString(),format);
				pltC		[m,index] = float.Parse(pltData[4].ToString(),format);
				pltCax		[m,index] = float.Parse(pltData[5].ToString(),format);
				pltCrad		[m,index] = float.Parse(pltData[6].ToString(),format);
				pltCw		[m,index] = float.Parse(pltData[7].ToString(),format);
				pltMn		[m,index] = float.Parse(pltData[8].ToString(),format);
				pltAlpha	[m,index] = float.Parse(pltData[9].ToString(),format);
				pltBetaBlade[m,index] = float.Parse(pltData[10].ToString(),format);
				pltPt		[m,index] = (float)(float.Parse(pltData[11].ToString(),format)*1000.0);
				pltPs		[m,index] = (float)(float.Parse(pltData[12].ToString(),format)*1000.0);
				pltTt		[m,index] = float.Parse(pltData[13].ToString(),format);
				pltTs		[m,index] = float.Parse(pltData[14].ToString(),format);
				pltInc		[m,index] = float.Parse(pltData[15].ToString(),format);
			}

			// skip planes blank line
			pltStream.ReadLine();
			// Five element lines plus two trailing lines keep the block at the same eight lines as
			// a duct plane.
			pltStream.ReadLine();

		}	// End of ReadStatorLEPlane




		// Read plt data
		private void ReadStatorTE(int m, StreamReader pltStream)
		{
			// Stator trailing-edge layout, with twenty-three tokens per element line, including
			// loss, loading, flow coefficient and efficiency columns.
			ArrayList pltData = new ArrayList();
			IFormatProvider format = new CultureInfo("en-US");

			// skip comment line
			pltStream.ReadLine();

			for (int index = 0; index < 5; index++)
			{
				string[] pltDataRaw = pltStream.ReadLine().Split(null);
				pltData.Clear();
				foreach (string item in pltDataRaw)
				{
					if (item.Length > 0)
					{
						pltData.Add(item);
					}
				}
				pltXF		[m,index] = float.Parse(pltData[1].ToString(),format);
				pltRF		[m,index] = float.Parse(pltData[2].ToString(),format);
				pltFspan  	[m,index] = float.Parse(pltData[3].ToString(),format);
				pltC		[m,index] = float.Parse(pltData[4].ToString(),format);
				pltCax		[m,index] = float.Parse(pltData[5].ToString(),format);
				pltCrad		[m,index] = float.Parse(pltData[6].ToString(),format);
				pltCw		[m,index] = float.Parse(pltData[7].ToString(),format);
				pltMn		[m,index] = float.Parse(pltData[8].ToString(),format);
				pltAlpha	[m,index] = float.Parse(pltData[9].ToString(),format);
				pltBetaBlade[m,index] = float.Parse(pltData[10].ToString(),format);
				pltPt		[m,index] = (float)(float.Parse(pltData[11].ToString(),format)*1000.0);
				pltPs		[m,index] = (float)(float.Parse(pltData[12].ToString(),format)*1000.0);
				pltTt		[m,index] = float.Parse(pltData[13].ToString(),format);
				pltTs		[m,index] = float.Parse(pltData[14].ToString(),format);
				pltDeHal	[m,index] = float.Parse(pltData[15].ToString(),format);
				pltDeq		[m,index] = float.Parse(pltData[16].ToString(),format);
				pltDf		[m,index] = float.Parse(pltData[17].ToString(),format);
				pltDevn		[m,index] = float.Parse(pltData[18].ToString(),format);
				pltLoss		[m,index] = float.Parse(pltData[19].ToString(),format);
				pltLoad		[m,index] = float.Parse(pltData[20].ToString(),format);
				pltPhi		[m,index] = float.Parse(pltData[21].ToString(),format);
				pltEta		[m,index] = float.Parse(pltData[22].ToString(),format);
			}

			// skip planes blank line
			pltStream.ReadLine();
			pltStream.ReadLine();

		}	// End of ReadStatorTEPlane


		// Read plt data
		private void ReadRotorLE(int m, StreamReader pltStream)
		{
			// Rotor leading-edge layout, which adds blade speed and relative-frame values after
			// incidence.
			ArrayList pltData = new ArrayList();
			IFormatProvider format = new CultureInfo("en-US");

			// skip comment line
			pltStream.ReadLine();

			for (int index = 0; index < 5; index++)
			{
				string[] pltDataRaw = pltStream.ReadLine().Split(null);
				pltData.Clear();
				foreach (string item in pltDataRaw)
				{
					if (item.Length > 0)
					{
						pltData.Add(item);
					}
				}
				pltXF		[m,index] = float.Parse(pltData[1].ToString(),format);
				pltRF		[m,index] = float.Parse(pltData[2].ToString(),format);
				pltFspan	[m,index] = float.Parse(pltData[3].ToString(),format);
				pltC		[m,index] = float.Parse(pltData[4].ToString(),format);
				pltCax		[m,index] = float.Parse(pltData[5].ToString(),format);
				pltCrad		[m,index] = float.Parse(pltData[6].ToString(),format);
				pltCw		[m,index] = float.Parse(pltData[7].ToString(),format);
				pltMn		[m,index] = float.Parse(pltData[8].ToString(),format);
				pltAlpha	[m,index] = float.Parse(pltData[9].ToString(),format);
				pltPt		[m,index] = (float)(float.Parse(pltData[10].ToString(),format)*1000.0);
				pltPs		[m,index] = (float)(float.Parse(pltData[11].ToString(),format)*1000.0);
				pltTt		[m,index] = float.Parse(pltData[12].ToString(),format);
				pltTs		[m,index] = float.Parse(pltData[13].ToString(),format);
				pltInc		[m,index] = float.Parse(pltData[14].ToString(),format);
				pltU		[m,index] = float.Parse(pltData[15].ToString(),format);
				pltPrel		[m,index] = float.Parse(pltData[16].ToString(),format);
				pltTrel		[m,index] = float.Parse(pltData[17].ToString(),format);
				pltBeta		[m,index] = float.Parse(pltData[18].ToString(),format);
				pltBetaBlade[m,index] = float.Parse(pltData[19].ToString(),format);
				pltMrel		[m,index] = float.Parse(pltData[20].ToString(),format);
			}

			// skip planes blank line
			pltStream.ReadLine();
			pltStream.ReadLine();

		}	// End of ReadRotorLEPlane


		// Read plt data
		private void ReadRotorTE(int m, StreamReader pltStream)
		{
			// Rotor trailing-edge layout, in which the loss columns come before blade speed and
			// the relative-frame values.
			ArrayList pltData = new ArrayList();
			IFormatProvider format = new CultureInfo("en-US");

			// skip comment line
			pltStream.ReadLine();

			for (int index = 0; index < 5; index++)
			{
				string[] pltDataRaw = pltStream.ReadLine().Split(null);
				pltData.Clear();
				foreach (string item in pltDataRaw)
				{
					if (item.Length > 0)
					{
						pltData.Add(item);
					}
				}
				pltXF		[m,index] = float.Parse(pltData[1].ToString(),format);
				pltRF		[m,index] = float.Parse(pltData[2].ToString(),format);
				pltFspan	[m,index] = float.Parse(pltData[3].ToString(),format);
				pltC		[m,index] = float.Parse(pltData[4].ToString(),format);
				pltCax		[m,index] = float.Parse(pltData[5].ToString(),format);
				pltCrad		[m,index] = float.Parse(pltData[6].ToString(),format);
				pltCw		[m,index] = float.Parse(pltData[7].ToString(),format);
				pltMn		[m,index] = float.Parse(pltData[8].ToString(),format);
				pltAlpha	[m,index] = float.Parse(pltData[9].ToString(),format);
				pltPt		[m,index] = (float)(float.Parse(pltData[10].ToString(),format)*1000.0);
				pltPs		[m,index] = (float)(float.Parse(pltData[11].ToString(),format)*1000.0);
				pltTt		[m,index] = float.Parse(pltData[12].ToString(),format);
				pltTs		[m,index] = float.Parse(pltData[13].ToString(),format);
				pltDeHal	[m,index] = float.Parse(pltData[14].ToString(),format);
				pltDeq		[m,index] = float.Parse(pltData[15].ToString(),format);
				pltDf		[m,index] = float.Parse(pltData[16].ToString(),format);
				pltDevn		[m,index] = float.Parse(pltData[17].ToString(),format);
				pltLoss		[m,index] = float.Parse(pltData[18].ToString(),format);
				pltU		[m,index] = float.Parse(pltData[19].ToString(),format);
				pltPrel		[m,index] = float.Parse(pltData[20].ToString(),format);
				pltTrel		[m,index] = float.Parse(pltData[21].ToString(),format);
				pltBeta		[m,index] = float.Parse(pltData[22].ToString(),format);
				pltBetaBlade[m,index] = float.Parse(pltData[23].ToString(),format);
				pltMrel		[m,index] = float.Parse(pltData[24].ToString(),format);
			}

			// skip planes blank line
			pltStream.ReadLine();
			pltStream.ReadLine();

		}	// End of ReadRotorTEPlane

		// Skip plane
		private void SkipPlane(StreamReader pltStream)
		{
			// skip plane mask line
			pltStream.ReadLine();
			// skip flow data
			for (int index = 0; index < 7; index++)
			{
				// One mask line plus seven lines, eight in all, matching what the plane readers
				// consume.
				pltStream.ReadLine();
			}
		}	// End of SkipPlane



		// Write fil file
		internal void WriteFilFile(string filename, string name, bool design)
		{
			// Writes the list of case file names, one per line in fixed order, each built from the
			// base name plus an extension; the seventh line is added only in design mode.
			FileStream filStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
			StreamWriter filFile = new StreamWriter(filStream);	// stream to read the file
			filFile.BaseStream.Seek(0,SeekOrigin.Begin);

			filFile.WriteLine(name + ".geo");
			filFile.WriteLine(name + ".con");
			filFile.WriteLine(name + ".air");
			filFile.WriteLine(name + ".out");
			filFile.WriteLine(name + ".hst");
			filFile.WriteLine(name + ".plt");

			if (design)
			{
				filFile.WriteLine(name + ".aor");
			}

			filFile.Flush();
			filStream.Close();

		}	// WriteFilFile


		// Write geo file
		internal void WriteGeoFile(string filename, geometry geom)
		{
			// Writes a fixed two-line header, then twelve station lines, the same count as the
			// planes ReadPltFile reads back. Each station line holds hub X, shroud X, hub Y,
			// shroud Y and a flag, so geom.Hub, geom.Shr and geom.Flags need at least twelve
			// entries.
			FileStream geoStream = new FileStream(filename,FileMode.Create,FileAccess.Write);
			StreamWriter geoFile = new StreamWriter(geoStream);

			IFormatProvider format = new CultureInfo("en-US");	// To write decimal points

			geoFile.BaseStream.Seek(0,SeekOrigin.Begin);
			geoFile.WriteLine(@"Fan");
			geoFile.WriteLine(@"0   12   3   13   12   5   3   5   1");

			for (int index=0;index<12;index++)
			{
				geoFile.WriteLine(
						string.Format(format,"{0:0.########}",geom.Hub[index].X)			+ "   "
						+ string.Format(format,"{0:0.########}",geom.Shr[index].X)		+ "   "
						+ string.Format(format,"{0:0.########}",geom.Hub[index].Y)	+ "   "
						+ string.Format(format,"{0:0.########}",geom.Shr[index].Y)	+ "   "
						+ geom.Flags[index]);
			}

			geoFile.Flush();
			geoStream.Close();

		}	// End of WriteGeoFile


		/// <summary>
		/// Runs the solver library on a separate thread with a 30-second limit. The current
		/// directory is process-wide, which is why the worker changes it and this method puts it
		/// back.
		/// </summary>
		internal void RunThroughflow(string dirname)
		{
			// Save the original working directory
			string origdir = Directory.GetCurrentDirectory();

			// Use DLL instead of executable
			SetDllDirectory(appPath);
			// The worker thread is started as single-threaded apartment at highest priority and
			// receives the case folder as its argument.
			Thread thr = new Thread(new ParameterizedThreadStart(RunSC90DLL));
			thr.SetApartmentState(ApartmentState.STA);

			thr.Priority = ThreadPriority.Highest;

			// Start thread
			thr.Start(dirname);

			// Wait for thread completion or timeout; restore the working directory only once the solver has stopped using it
			bool stopped = thr.Join(30000);
			if (stopped) { Directory.SetCurrentDirectory(origdir); }

			// Check throughflow success
			if (!stopped) 
			{
				// On timeout the worker is not stopped; it keeps running in the case folder, and
				// the process's current directory is left as the worker set it.
				throw new Exception("The throughflow process timed out");
			}

		}	// End of RunThroughflow


		// Run Throughflow executable and wait for it to finish
		internal void RunSC90(string dirname)
		{

			// Setup and execute
			ProcessStartInfo process = new ProcessStartInfo();
			// Alternative runner that starts the solver executable from appPath with the case
			// folder as working directory and blocks with no time limit until it exits;
			// RunThroughflow does not use it.
			process.UseShellExecute	= false;
			process.CreateNoWindow	= true;
			process.WorkingDirectory= dirname;
			process.FileName        = appPath + @"\sc90cv6_8.exe";
			using Process sc90 = new Process();
			sc90.StartInfo = process;
			sc90.Start();
			sc90.WaitForExit();

		}	// End of RunSC90


		// Run Throughflow DLL in the case folder; the solver takes its file names from sc90.fil there
		internal unsafe void RunSC90DLL(object dirname)
		{
			// IFP: first file unit, LFP: file name lengths, UOptions: user options, LU: log unit, ZCODE: return code
			int ifp = 0;
			// All arguments start at 0; lfp and uOptions are stack locals passed by address, valid
			// for the duration of the call.
			int lfp = 0;
			int uOptions = 0;
			int lu = 0;
			int zcode = 0;

			// Nothing may leave this thread: a failed run shows as a missing .plt file
			try
			{
				// Setting the directory inside the worker lets the solver resolve relative file
				// names in the case folder.
				Directory.SetCurrentDirectory((string)dirname);
				VB_SC90CDU(ref ifp, &lfp, &uOptions, ref lu, out zcode);
			}
			catch
			{
			}

		}	// End of RunSC90DLL


		#endregion	// Functions

		#region Properties

		/// <summary>
		/// Array properties return the live arrays, so a caller's writes change this object's data
		/// directly.
		/// </summary>
		internal int [] AirNbldes 
		{
			get 
			{ 
				return airNbldes;
			}
		}

		internal float[,] AirBet1B
		{
			get
			{
				return airBet1B;
			}
		}

		internal float[,] AirBet2B
		{
			get
			{
				return airBet2B;
			}
		}

		internal float[,] PltFspan
		{
			get
			{	
				return this.pltFspan;
			}
		}

		internal float[,] AirRLE
		{
			get
			{
				return (airRLE);
			}
		}

		internal float[,] AirChord
		{
			get
			{
				return airChord;
			}
		}

		internal float[,] AirToverC
		{
			get
			{
				return airToverC;
			}
		}

		/// <summary>
		/// Setter supplies the RELA values written by the geometry-driven branch of WriteAirFile.
		/// </summary>
		internal float [,] AirRela
		{
			get
			{
				return airRela;
			}
			set
			{
				airRela = value;
			}
		}

		internal float [] AirLoadParam
		{
			get
			{
				return airLoadParam;
			}
			set
			{
				airLoadParam = value;
			}
		}

		internal control Ctrl
		{
			get
			{
				return ctrl;
			}
		}

		internal float PltFlow
		{
			get
			{
				return pltFlow;
			}
		}

		internal float PltPrc
		{
			get
			{
				return pltPrc;
			}
		}

		internal float PltEtaAd
		{
			get
			{
				return pltEtaAd;
			}
		}

		internal float PltEtaTT
		{
			get
			{
				return pltEtaTT;
			}
		}

		internal float PltEtaTS
		{
			get
			{
				return pltEtaTS;
			}
		}

		internal float PltEtaTSPipe
		{
			get
			{
				return pltEtaTSPipe;
			}
		}

		internal float PltPower
		{
			get
			{
				return pltPower;
			}
		}

		internal float PltTorque
		{
			get
			{
				return pltTorque;
			}
		}

		internal float PltPdyn
		{
			get
			{
				return pltPdyn;
			}
		}

		internal float PltPdynPipe
		{
			get
			{
				return pltPdynPipe;
			}
		}

		internal float PltPhiMean
		{
			get
			{
				return pltPhiMean;
			}
		}

		internal float PltPhiHub
		{
			get
			{
				return pltPhiHub;
			}
		}

		internal float[,] PltDeHal
		{
			get
			{
				return pltDeHal;
			}
		}

		/// <summary>
		/// Includes the two plane-6 cells that ReadPltFile computes after parsing.
		/// </summary>
		internal float[,] PltLoad
		{
			get
			{
				return pltLoad;
			}
		}

		internal float[,] PltBeta
		{
			get
			{
				return pltBeta;
			}
		}

		internal float[,] PltInc
		{
			get
			{
				return pltInc;
			}
		}

		internal float[,] PltAlpha
		{
			get
			{
				return pltAlpha;
			}
		}

		/// <summary>
		/// Setter replaces the whole array that the plt readers fill on the next ReadPltFile.
		/// </summary>
		internal float[,] PltBetaBlade
		{
			get
			{
				return pltBetaBlade;
			}
			set
			{
				pltBetaBlade = value;
			}
		}

		internal float[,] PltPt
		{
			get
			{
				return pltPt;
			}
		}

		internal float[,] PltPhi
		{
			get
			{
				return pltPhi;
			}
		}

		internal float[,] PltDevn
		{
			get
			{
				return pltDevn;
			}
		}

		internal float[,] PltDf
		{
			get
			{
				return pltDf;
			}
		}

		#endregion	// Properties

		#region	Constructor and Desructor

		// Constructor
		internal throughflow(control ctrl, string appPath)
		{

			// Stores the control object and the application folder used for the DLL search path
			// and the executable.
			this.ctrl = ctrl;
			this.appPath = appPath;

			// aor file data initialisation
			airTitle		= "";
			airRevs			= 0;
			airStagT		= 0;
			airStagP		= 0;
			airAlphaIn		= 0;
			airTurb1		= 0;
			airTurb2		= 0;
			airCp			= 0;
			airRgas			= 0;
			airQ			= 0;
			airIbleed		= 0;
			airJbleed		= 0;
			airGal			= 0;
			airCf			= 0;
			airNtype		= 0;
			airIangle		= 0;
			// airBplane has four slots and the other row arrays three, leaving room for the
			// terminating 0 flag.
			airBplane		= new int[4];
			airNloss		= new int[3];
			airNdm			= new int[3];
			airAwb			= new float[3];
			airAddev		= new float[3];
			airPldFac		= new float[3];
			airNbldes		= new int[3];
			airTcbySp		= new float[3];
			airCH			= new float[12];
			airRatLE		= new float[3,5];
			airRatTE		= new float[3,5];
			airBet1B		= new float[3,5];
			airBet2B		= new float[3,5];
			airChord		= new float[3,5];
			airToverC		= new float[3,5];
			airXfChrd		= new float[3,5];
			airRLE			= new float[3,5];
			airBIncSS		= new float[3,5];
			airDInc			= new float[3,5];
			airRela			= new float[3,5];
			airAxChrd		= new float[3,5];
			airFmtot		= 0;
			airIQ1			= 0;
			airIQ2			= 0;
			airQfunc		= 0;
			airQrelax		= 0;
			airLoadParam	= new float[5];

			// Twelve planes by six elements, matching the twelve plane blocks and the six duct
			// elements.
			pltXF		= new	float[12,6];
			pltRF		= new	float[12,6];
			pltFspan    = new	float[12,6];
			pltC		= new	float[12,6];
			pltCax		= new	float[12,6];
			pltCrad		= new	float[12,6];
			pltCw		= new	float[12,6];
			pltMn		= new	float[12,6];
			pltAlpha	= new	float[12,6];
			pltPt		= new	float[12,6];
			pltPs		= new	float[12,6];
			pltTt		= new	float[12,6];
			pltTs		= new	float[12,6];
			pltBetaBlade= new	float[12,6];
			pltInc		= new	float[12,6];
			pltU		= new	float[12,6];
			pltPrel		= new	float[12,6];
			pltTrel		= new	float[12,6];
			pltBeta		= new	float[12,6];
			pltMrel		= new	float[12,6];
			pltDeHal	= new	float[12,6];
			pltDeq		= new	float[12,6];
			pltDf		= new	float[12,6];
			pltDevn		= new	float[12,6];
			pltLoss		= new	float[12,6];
			pltLoad		= new	float[12,6];
			pltPhi		= new	float[12,6];
			pltEta		= new	float[12,6];

			// C# already zero-fills new arrays; the loop sets the same values explicitly.
			for (int indexN=0;indexN<12;indexN++)
			{
				for (int indexM=0;indexM<6;indexM++)
				{
					this.pltXF			[indexN,indexM]=0;
					this.pltRF			[indexN,indexM]=0;
					this.pltFspan		[indexN,indexM]=0;
					this.pltC			[indexN,indexM]=0;
					this.pltCax			[indexN,indexM]=0;
					this.pltCrad		[indexN,indexM]=0;
					this.pltCw			[indexN,indexM]=0;
					this.pltMn			[indexN,indexM]=0;
					this.pltAlpha		[indexN,indexM]=0;
					this.pltPt			[indexN,indexM]=0;
					this.pltPs	    	[indexN,indexM]=0;
					this.pltTt		    [indexN,indexM]=0;
					this.pltTs			[indexN,indexM]=0;
					this.pltBetaBlade	[indexN,indexM]=0;
					this.pltInc			[indexN,indexM]=0;
					this.pltU			[indexN,indexM]=0;
					this.pltPrel		[indexN,indexM]=0;
					this.pltTrel		[indexN,indexM]=0;
					this.pltBeta		[indexN,indexM]=0;
					this.pltMrel		[indexN,indexM]=0;
					this.pltDeHal		[indexN,indexM]=0;
					this.pltDeq			[indexN,indexM]=0;
					this.pltDf			[indexN,indexM]=0;
					this.pltDevn		[indexN,indexM]=0;
					this.pltLoss		[indexN,indexM]=0;
					this.pltLoad		[indexN,indexM]=0;
					this.pltPhi			[indexN,indexM]=0;
					this.pltEta			[indexN,indexM]=0;
				}
			}

			this.pltFlow		= 0;
			this.pltPrc			= 0;
			this.pltEtaAd		= 0;
			this.pltEtaPol		= 0;
			this.pltEtaTT		= 0;
			this.pltEtaTS		= 0;
			this.pltEtaTSPipe	= 0;
			this.pltPower		= 0;
			this.pltTorque		= 0;
			this.pltPdyn		= 0;
			this.pltPdynPipe	= 0;
			this.pltPhiMean		= 0;
			this.pltPhiHub		= 0;
			this.pltForceRot	= 0;
			this.pltTorqueRot	= 0;
			this.pltForceOGV	= 0;
			this.pltTorqueOGV	= 0;

		}	// End of class Constructor

		#endregion	// Constructor and Desructor
	}
}
