/*
 * Holds iteration counts plus tolerance and relaxation settings for a solver run, and writes the
 * three settings into a fixed tab-separated text file. The constructor stores all five values, the
 * properties let them be changed later, and WriteFile reads the current values each time it is
 * called.
 */
using System;
using System.IO;
using System.Globalization;

namespace Melmedex.TurboSystem.AFDCore
{
	/// <summary>
	/// Class that handles the preccess control.
	/// </summary>
	internal class control
	{		
        /// <summary>
        ///  Constructor which takes values to initialize.
        /// </summary>
        internal control(int innerIter, int outerIter, int sc90MaxIter,
				float sc90Tol, float sc90Relax)
        {
            this.innerIter = innerIter;
            this.outerIter = outerIter;
            this.sc90MaxIter = sc90MaxIter;
            this.sc90Tol = sc90Tol;
            this.sc90Relax = sc90Relax;
        }

        #region Private methods
        /// <summary>
        /// Creates or overwrites the named file and writes five lines. The column names on the
        /// second line line up with the values on the third, and the leading tab leaves the C
        /// column empty, so sc90Tol, sc90MaxIter and sc90Relax land under ERRM, MAXCYC and RLXFAC.
        /// </summary>
        internal void WriteFile(string filename)
        {
            // open File
            FileStream f = new FileStream(filename, FileMode.Create,
                FileAccess.Write);
            StreamWriter w = new StreamWriter(f);
            // Formatting with en-US makes the decimal separator a period whatever the machine's
            // culture is.
            IFormatProvider us = new CultureInfo("en-US");

            w.BaseStream.Seek(0, SeekOrigin.Begin);

            w.WriteLine("Fan");
            w.WriteLine("C\tIFIX\tIREE\tIAWBL\tIHSPS\tERRM\tMAXCYC\tRLXFAC\tRMIX\tIPLT\tIMISES\tIHAC");
            // The 0.### format keeps at most three decimals, so a tolerance of 0.0001 is written
            // as 0 and 0.25 as 0.25.
            w.WriteLine("\t0\t21\t0\t2\t" + String.Format(us, "{0:0.###}", sc90Tol) +
                "\t" + String.Format(us, "{0:0}", sc90MaxIter) + "\t" +
                String.Format(us, "{0:0.###}", sc90Relax) + "\t0.5\t1\t0\t0");
            w.WriteLine("12*2");
            w.WriteLine("5*1");

            // Flushing the writer before closing the underlying stream is needed, because closing
            // only the FileStream would drop text still buffered in the StreamWriter.
            w.Flush();
            f.Close(); 
        }
        #endregion

        #region Private member variables
        /// <summary>
        /// innerIter and outerIter are kept and exposed, but WriteFile does not write them.
        /// </summary>
        private int innerIter;
        private int outerIter;
        private int sc90MaxIter;
        private float sc90Tol;
        private float sc90Relax; 
        #endregion

        #region Public properties
        internal int InnerIter
		{
			get { return innerIter; }
			set { innerIter = value; }
		}
		internal int OuterIter
		{
			get { return outerIter; }
			set { outerIter = value; }
		}
		internal int Sc90MaxIter
		{
			get { return sc90MaxIter; }
			set { sc90MaxIter = value; }
		}
		internal float Sc90Tol
		{
			get { return sc90Tol; }
			set { sc90Tol = value; }
		}
		internal float Sc90Relax
		{
			get { return sc90Relax; }
			set { sc90Relax = value; }
		} 
        #endregion 
    }
}
