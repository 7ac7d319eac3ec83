/*
 * Holds the annulus geometry of a stage: a rotor plus optional IGV and OGV rows, built from an
 * outer diameter and inlet and outlet hub-to-tip ratios. The constructor stores the inputs,
 * derives blade heights and annulus areas once, and zero-fills every fixed-size point array. Other
 * code then fills those arrays through the settable properties. The getters return the stored
 * arrays themselves, so writing into a returned array changes this object. CalcNACA writes a
 * thickness distribution into a 21-point array supplied by the caller.
 */
using System;
using System.Drawing;
namespace Melmedex.TurboSystem.AFDCore
{
	internal class geometry
	{
		private float outerDiam;
		private float htrInlet;
		private float htrOutlet;
		private bool igv;
		private bool ogv;
		private float ratioIGV;
		private float ratioRotor;
		private float ratioOGV;
		private float trimIGV;
		private float trimRotor;
		private float trimOGV;
		private int vanesIGV;
		private int vanesRotor;
		private int vanesOGV;
		/// <summary>
		/// Hub and shroud contours always have 12 points; Flags holds one string per contour point.
		/// </summary>
		private PointF[] hub = new PointF[12];
		private PointF[] shr = new PointF[12];
		private string[] flags = new string[12];
		/// <summary>
		/// Leading and trailing edges of each row have 5 stations, matching the 5 ThetaLE values
		/// for that row.
		/// </summary>
		private PointF[] igvLeading = new PointF[5];
		private PointF[] igvTrailing = new PointF[5];
		private PointF[] rotorLeading = new PointF[5];
		private PointF[] rotorTrailing = new PointF[5];
		private PointF[] ogvLeading = new PointF[5];
		private PointF[] ogvTrailing = new PointF[5];
		private float[] igvThetaLE = new float[5];
		private float[] rotorThetaLE = new float[5];
		private float[] ogvThetaLE = new float[5];
		private float bladeHtIGV;
		private float bladeHt;
		private float bladeHtOGV;
		private float areaInlet;
		private float areaOutlet;
		/// <summary>
		/// Thickness arrays have 21 points, the count CalcNACA walks through.
		/// </summary>
		private PointF[] igvHubThick = new PointF[21];
		private PointF[] igvShrThick = new PointF[21];
		private PointF[] rotorHubThick = new PointF[21];
		private PointF[] rotorShrThick = new PointF[21];
		private PointF[] ogvHubThick = new PointF[21];
		private PointF[] ogvShrThick = new PointF[21];
		/// <summary>
		/// Nothing is validated, so a ratio of 1 gives zero blade height and zero area, and a ratio
		/// above 1 makes both negative.
		/// </summary>
		internal geometry(float outerDiam, float htrInlet, float htrOutlet, bool igv, bool ogv, float ratioIGV, float ratioRotor, float ratioOGV, float trimIGV, float trimRotor, float trimOGV, int vanesIGV, int vanesRotor, int vanesOGV)
		{
			this.outerDiam = outerDiam;
			this.htrInlet = htrInlet;
			this.htrOutlet = htrOutlet;
			this.igv = igv;
			this.ogv = ogv;
			this.ratioIGV = ratioIGV;
			this.ratioRotor = ratioRotor;
			this.ratioOGV = ratioOGV;
			this.trimIGV = trimIGV;
			this.trimRotor = trimRotor;
			this.trimOGV = trimOGV;
			this.vanesIGV = vanesIGV;
			this.vanesRotor = vanesRotor;
			this.vanesOGV = vanesOGV;
			// Blade height is half the outer diameter times (1 - ratio); for outerDiam 0.2 and
			// htrInlet 0.5 this is 0.05, and with htrOutlet 0.6 the OGV height is 0.04, giving a
			// mean bladeHt of 0.045.
			this.bladeHtIGV = this.outerDiam * (1f - this.htrInlet) / 2f;
			this.bladeHtOGV = this.outerDiam * (1f - this.htrOutlet) / 2f;
			this.bladeHt = (this.bladeHtIGV + this.bladeHtOGV) / 2f;
			// Annulus area is pi/4 times D squared times (1 - h squared); for D 0.2 and h 0.5 this
			// is 0.7854 * 0.04 * 0.75, about 0.02356.
			this.areaInlet = (float)(Math.PI / 4.0 * this.outerDiam * this.outerDiam * (1.0 - this.htrInlet * this.htrInlet));
			this.areaOutlet = (float)(Math.PI / 4.0 * this.outerDiam * this.outerDiam * (1.0 - this.htrOutlet * this.htrOutlet));
			// Every slot gets a defined value before any caller reads it, and each flag starts as
			// the string "0   0   0" rather than null.
			for (int i = 0; i < 12; i++)
			{
				this.hub[i] = new PointF(0f, 0f);
				this.shr[i] = new PointF(0f, 0f);
				this.flags[i] = "0   0   0";
			}
			for (int i = 0; i < 5; i++)
			{
				this.igvLeading[i] = new PointF(0f, 0f);
				this.igvTrailing[i] = new PointF(0f, 0f);
				this.rotorLeading[i] = new PointF(0f, 0f);
				this.rotorTrailing[i] = new PointF(0f, 0f);
				this.ogvLeading[i] = new PointF(0f, 0f);
				this.ogvTrailing[i] = new PointF(0f, 0f);
				this.igvThetaLE[i] = 0f;
				this.rotorThetaLE[i] = 0f;
				this.ogvThetaLE[i] = 0f;
			}
			for (int i = 0; i < 21; i++)
			{
				this.igvHubThick[i] = new PointF(0f, 0f);
				this.igvShrThick[i] = new PointF(0f, 0f);
				this.rotorHubThick[i] = new PointF(0f, 0f);
				this.rotorShrThick[i] = new PointF(0f, 0f);
				this.ogvHubThick[i] = new PointF(0f, 0f);
				this.ogvShrThick[i] = new PointF(0f, 0f);
			}
		}
		/// <summary>
		/// Each point's X is read as a chord fraction from 0 to 1, and its Y is replaced in place,
		/// so the caller's array is changed. The array must hold at least 21 points, or indexing
		/// throws. A negative X gives NaN from the square root.
		/// </summary>
		internal void CalcNACA(float ToverC, PointF[] points)
		{
			for (int i = 0; i < 21; i++)
			{
				// The two polynomial pieces meet at X = 0.3, where both give 0.1: half of a 20
				// percent thickness.
				if (points[i].X < 0.3)
				{
					points[i].Y = (float)(0.2969 * Math.Sqrt(points[i].X) - 0.096082 * points[i].X - 0.54331 * Math.Pow(points[i].X, 2.0) + 0.559395 * Math.Pow(points[i].X, 3.0));
				}
				else
				{
					// At X = 1 this piece leaves 0.002, so the trailing edge keeps a finite
					// thickness instead of closing to zero.
					points[i].Y = (float)(0.002 + 0.234 * (1.0 - points[i].X) - 0.068571 * Math.Pow(1.0 - points[i].X, 2.0) - 0.093878 * Math.Pow(1.0 - points[i].X, 3.0));
				}
				// Scales the 20 percent reference shape to the requested ToverC; ToverC 0.1 turns
				// the 0.1 peak into 0.05.
				points[i].Y = points[i].Y * ToverC / 0.2f;
				// Doubling turns the half-thickness into full thickness, so the peak at X = 0.3
				// equals ToverC (0.1 in the example).
				points[i].Y = 2f * points[i].Y;
			}
		}
		internal float OuterDiameter
		{
			get
			{
				return this.outerDiam;
			}
		}
		internal float HTRInlet
		{
			get
			{
				return this.htrInlet;
			}
		}
		internal float HTROutlet
		{
			get
			{
				return this.htrOutlet;
			}
		}
		internal bool IGV
		{
			get
			{
				return this.igv;
			}
		}
		internal bool OGV
		{
			get
			{
				return this.ogv;
			}
		}
		internal float RatioIGV
		{
			get
			{
				return this.ratioIGV;
			}
		}
		internal float RatioRotor
		{
			get
			{
				return this.ratioRotor;
			}
		}
		internal float RatioOGV
		{
			get
			{
				return this.ratioOGV;
			}
		}
		internal float TrimIGV
		{
			get
			{
				return this.trimIGV;
			}
		}
		internal float TrimRotor
		{
			get
			{
				return this.trimRotor;
			}
		}
		internal float TrimOGV
		{
			get
			{
				return this.trimOGV;
			}
		}
		internal int VanesIGV
		{
			get
			{
				return this.vanesIGV;
			}
		}
		internal int VanesRotor
		{
			get
			{
				return this.vanesRotor;
			}
		}
		internal int VanesOGV
		{
			get
			{
				return this.vanesOGV;
			}
		}
		internal float BladeHt
		{
			get
			{
				return this.bladeHt;
			}
		}
		internal float BladeHtIGV
		{
			get
			{
				return this.bladeHtIGV;
			}
		}
		internal float BladeHtOGV
		{
			get
			{
				return this.bladeHtOGV;
			}
		}
		internal float AreaInlet
		{
			get
			{
				return this.areaInlet;
			}
		}
		internal float AreaOutlet
		{
			get
			{
				return this.areaOutlet;
			}
		}
		/// <summary>
		/// The setter swaps in the caller's array without copying or checking its length, so code
		/// that expects 12 entries depends on the caller passing 12.
		/// </summary>
		internal PointF[] Hub
		{
			get
			{
				return this.hub;
			}
			set
			{
				this.hub = value;
			}
		}
		internal PointF[] Shr
		{
			get
			{
				return this.shr;
			}
			set
			{
				this.shr = value;
			}
		}
		internal string[] Flags
		{
			get
			{
				return this.flags;
			}
			set
			{
				this.flags = value;
			}
		}
		internal PointF[] IGVLeading
		{
			get
			{
				return this.igvLeading;
			}
			set
			{
				this.igvLeading = value;
			}
		}
		internal PointF[] RotorLeading
		{
			get
			{
				return this.rotorLeading;
			}
			set
			{
				this.rotorLeading = value;
			}
		}
		internal PointF[] OGVLeading
		{
			get
			{
				return this.ogvLeading;
			}
			set
			{
				this.ogvLeading = value;
			}
		}
		internal PointF[] IGVTrailing
		{
			get
			{
				return this.igvTrailing;
			}
			set
			{
				this.igvTrailing = value;
			}
		}
		internal PointF[] RotorTrailing
		{
			get
			{
				return this.rotorTrailing;
			}
			set
			{
				this.rotorTrailing = value;
			}
		}
		internal PointF[] OGVTrailing
		{
			get
			{
				return this.ogvTrailing;
			}
			set
			{
				this.ogvTrailing = value;
			}
		}
		internal PointF[] IGVHubThick
		{
			get
			{
				return this.igvHubThick;
			}
			set
			{
				this.igvHubThick = value;
			}
		}
		internal PointF[] IGVShrThick
		{
			get
			{
				return this.igvShrThick;
			}
			set
			{
				this.igvShrThick = value;
			}
		}
		internal PointF[] RotorHubThick
		{
			get
			{
				return this.rotorHubThick;
			}
			set
			{
				this.rotorHubThick = value;
			}
		}
		internal PointF[] RotorShrThick
		{
			get
			{
				return this.rotorShrThick;
			}
			set
			{
				this.rotorShrThick = value;
			}
		}
		internal PointF[] OGVHubThick
		{
			get
			{
				return this.ogvHubThick;
			}
			set
			{
				this.ogvHubThick = value;
			}
		}
		internal PointF[] OGVShrThick
		{
			get
			{
				return this.ogvShrThick;
			}
			set
			{
				this.ogvShrThick = value;
			}
		}
		/// <summary>
		/// Each row has its own 5-value array, one value per leading-edge station, and every value
		/// starts at zero.
		/// </summary>
		internal float[] IGVThetaLE
		{
			get
			{
				return this.igvThetaLE;
			}
			set
			{
				this.igvThetaLE = value;
			}
		}
		internal float[] RotorThetaLE
		{
			get
			{
				return this.rotorThetaLE;
			}
			set
			{
				this.rotorThetaLE = value;
			}
		}
		internal float[] OGVThetaLE
		{
			get
			{
				return this.ogvThetaLE;
			}
			set
			{
				this.ogvThetaLE = value;
			}
		}
	}
}
