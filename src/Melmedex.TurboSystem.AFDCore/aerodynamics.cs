/*
 * Holds the inputs and results of one aerodynamic calculation as plain float fields. The
 * constructor stores the operating inputs, fixes the gas constant and specific heat, derives the
 * density from inlet pressure and temperature, and sets every result field to zero. Other code
 * then reads the inputs through getters and writes results through setters. Most inputs have only
 * getters, so they stay fixed for the object's life, while Alpha1 and EtaInput can be changed
 * afterwards. Nothing here checks or links the results, so their meaning and consistency rest
 * entirely on the code that assigns them.
 */
namespace Melmedex.TurboSystem.AFDCore
{
    /// <summary>
    /// Class that stores aerodynamic data.
    /// </summary>
    internal class aerodynamics
    {
        /// <summary>
        ///  Constructor which takes values to initialize.
        /// </summary>
        internal aerodynamics(float omega, float deltaP, float flow, float pin,
			float tin, float alpha1, float alpha3, float etaInput, float mixLoss,
			float hubVelFactor, float hubLoadParam)
		{
			// The gas constant and specific heat are not constructor arguments, so every instance
			// uses these same two values, and neither has a setter.
			rgas = 287.0f; 
			cp = 1006.43f; 
			this.omega = omega;
			this.deltaP = deltaP;
			this.flow = flow;
			this.pin = pin;
			this.tin = tin;
			this.alpha1 = alpha1;
			this.alpha3 = alpha3;
			this.etaInput = etaInput;
			this.mixLoss = mixLoss;
			this.hubVelFactor = hubVelFactor; 
			this.hubLoadParam = hubLoadParam; 
			// Density follows the ideal-gas relation pin / (rgas * tin) and is computed once here;
			// because pin, tin and rgas have no setters, it cannot drift out of step with them.
			// For example pin = 101325 and tin = 288.15 give 101325 / (287 * 288.15) ≈ 1.225. A
			// tin of zero makes the float division return infinity or NaN rather than throw, and
			// nothing here checks for it.
			rho = (float)(this.pin / (rgas * this.tin));

            // Every derived quantity starts at zero, which is also the C# default for float
            // fields, so a reader cannot tell a result that was never assigned from one that was
            // computed as zero.
            ca1 = 0.0f;
            ca2 = 0.0f;
            ca1Hub = 0.0f;
            ca2Hub = 0.0f;
            cw1 = 0.0f;
            cw2 = 0.0f;
            c2 = 0.0f;
            c2Hub = 0.0f;
            cw1Hub = 0.0f;
            cw2Hub = 0.0f;
            cw1Tip = 0.0f;
            cw2Tip = 0.0f;
            alpha2 = 0.0f;
            alpha2Hub = 0.0f;
            alpha2Tip = 0.0f;
            beta1Hub = 0.0f;
            beta1Tip = 0.0f;
            beta2Hub = 0.0f;
            beta2Tip = 0.0f;
            v1 = 0.0f;
            v2 = 0.0f;
            v1Hub = 0.0f;
            v2Hub = 0.0f;
            v1Tip = 0.0f;
            v2Tip = 0.0f;
            uTip = 0.0f;
            u1 = 0.0f;
            u2 = 0.0f;
            u1Hub = 0.0f; 
            u2Hub = 0.0f; 
            pdyn = 0.0f;
            pdynPipe = 0.0f;
            pdynWhirl = 0.0f;
            p0Loss = 0.0f;
            deltaH = 0.0f;
            power = 0.0f;
            torque = 0.0f;
            loadParam = 0.0f;
            phiMean = 0.0f;
            phiHub = 0.0f;
            loadMean = 0.0f;
            loadHub = 0.0f;
            etaTT = 0.0f;
            etaTS = 0.0f;
            etaTSPipe = 0.0f;
            deHallerRotMean = 0.0f;
            deHallerRotHub = 0.0f;
            deHallerOGVMean = 0.0f;
            deHallerOGVHub = 0.0f;
            maxRotLoadMean = 0.0f;
            maxRotLoadHub = 0.0f;
        }

        #region Private member variables
        /// <summary>
        /// Inputs and constants are fixed once the constructor has run, apart from alpha1 and
        /// etaInput, which have setters.
        /// </summary>
        private float rgas;
        private float cp;
        private float omega;
        private float deltaP;
        private float flow;
        private float pin;
        private float tin;
        private float alpha1;
        private float alpha3;
        private float etaInput;
        private float mixLoss;
        private float hubVelFactor;
        private float hubLoadParam;
        /// <summary>
        /// Density derived in the constructor from pin, tin and rgas; see Rho.
        /// </summary>
        private float rho;
        /// <summary>
        /// From here to the end of the region are results filled in by other code through the
        /// setters; none of them is computed in this class.
        /// </summary>
        private float ca1;
        private float ca2;      
        private float ca1Hub;
        private float ca2Hub;
        private float cw1;
        private float cw2;      
        private float c2;
        private float c2Hub;
        private float cw1Hub;
        private float cw2Hub;
        private float cw1Tip;
        private float cw2Tip;
        private float alpha2;
        private float alpha2Hub;
        private float alpha2Tip;
        private float beta1Hub;
        private float beta1Tip;
        private float beta2Hub;
        private float beta2Tip;
        private float v1;
        private float v2;
        private float v1Hub;
        private float v2Hub;
        private float v1Tip;
        private float v2Tip;
        private float uTip;
        private float u1; 
        private float u2;
        private float u1Hub;         
        private float u2Hub;
        private float pdyn;
        private float pdynPipe;
        private float pdynWhirl;
        private float p0Loss;
        private float deltaH;
        private float power;
        private float torque;
        private float loadParam;
        private float phiMean;
        private float phiHub;
        private float loadMean;
        private float loadHub;
        private float etaTT;
        private float etaTS;
        private float etaTSPipe;
        private float deHallerRotMean;
        private float deHallerRotHub;
        private float deHallerOGVMean;
        private float deHallerOGVHub;
        private float maxRotLoadMean;
        private float maxRotLoadHub;
        #endregion

        #region Public properties	   
        /// <summary>
        /// The properties mirror the fields one to one and add no validation, so any value,
        /// including a negative or NaN one, is stored and returned unchanged.
        /// </summary>
        internal float RGas
		{
			get { return rgas; }
		}
		internal float Cp
		{
			get { return cp; }
		}
		internal float Omega
		{
			get { return omega; }
		}
		internal float DeltaP
		{
			get { return deltaP; }
		}
		internal float Flow
		{
			get { return flow; }
		}
		internal float Pin
		{
			get { return pin; }
		}
		internal float Tin
		{
			get { return tin; }
		}
		/// <summary>
		/// Alpha1 can be reassigned after construction; no stored value in the class depends on it,
		/// so changing it does not update any result already assigned.
		/// </summary>
		internal float Alpha1
		{
			get { return alpha1; }
			set { alpha1 = value; }
		}
		internal float Alpha3
		{
			get { return alpha3; }
		}
		/// <summary>
		/// EtaInput is the only other writable input; like Alpha1, changing it leaves rho and all
		/// results untouched until other code recomputes and reassigns them.
		/// </summary>
		internal float EtaInput
		{
			get { return etaInput; }
			set { etaInput = value; }
		}
		internal float MixLoss
		{
			get { return mixLoss; }
		}
		internal float HubVelFactor
		{
			get { return hubVelFactor; }
		}
		internal float HubLoadParam
		{
			get { return hubLoadParam; }
		}
		/// <summary>
		/// Read-only value from the constructor, which stays consistent because none of the inputs
		/// it is built from can be changed.
		/// </summary>
		internal float Rho
		{
			get { return rho; }
		}
		/// <summary>
		/// The results from here on have both a getter and a setter and start at zero until
		/// assigned.
		/// </summary>
		internal float Ca1
		{
			get { return ca1; }
			set { ca1 = value; }
		}
		internal float Ca2
		{
			get { return ca2; }
			set { ca2 = value; }
		}
        internal float Ca1Hub
        {
            get { return ca1Hub; }
            set { ca1Hub = value; }
        }
        internal float Ca2Hub
        {
            get { return ca2Hub; }
            set { ca2Hub = value; }
        }
		internal float Cw1
		{
			get { return cw1; }
			set { cw1 = value; }
		}
		internal float Cw2
		{
			get { return cw2; }
			set { cw2 = value; }
		}
		internal float C2
		{
			get { return c2; }
			set { c2 = value; }
		}
        internal float C2Hub
        {
            get { return c2Hub; }
            set { c2Hub = value; }
        }
		internal float Cw1Hub
		{
			get { return cw1Hub; }
			set { cw1Hub = value; }
		}
		internal float Cw2Hub
		{
			get { return cw2Hub; }
			set { cw2Hub = value; }
		}
		internal float Cw1Tip
		{
			get { return cw1Tip; }
			set { cw1Tip = value; }
		}
		internal float Cw2Tip
		{
			get { return cw2Tip; }
			set { cw2Tip = value; }
		}
		internal float Alpha2
		{
			get { return alpha2; }
			set { alpha2 = value; }
		}
		internal float Alpha2Hub
		{
			get { return alpha2Hub; }
			set { alpha2Hub = value; }
		}
		internal float Alpha2Tip
		{
			get { return alpha2Tip; }
			set { alpha2Tip = value; }
		}
		internal float Beta1Hub
		{
			get { return beta1Hub; }
			set { beta1Hub = value; }
		}
		internal float Beta1Tip
		{
			get { return beta1Tip; }
			set { beta1Tip = value; }
		}
		internal float Beta2Hub
		{
			get { return beta2Hub; }
			set { beta2Hub = value; }
		}
		internal float Beta2Tip
		{
			get { return beta2Tip; }
			set { beta2Tip = value; }
		}
		internal float V1
		{
			get { return v1; }
			set { v1 = value; }
		}
		internal float V2
		{
			get { return v2; }
			set { v2 = value; }
		}
		internal float V1Hub
		{
			get { return v1Hub; }
			set { v1Hub = value; }
		}
		internal float V2Hub
		{
			get { return v2Hub; }
			set { v2Hub = value; }
		}
		internal float V1Tip
		{
			get { return v1Tip; }
			set { v1Tip = value; }
		}
		internal float V2Tip
		{
			get { return v2Tip; }
			set { v2Tip = value; }
		}
		internal float UTip
		{
			get { return uTip; }
			set { uTip = value; }
		}
		internal float U1
		{
			get { return u1; }
			set { u1 = value; }
		}
		internal float U2
		{
			get { return u2; }
			set { u2 = value; }
		}
        internal float U1Hub
        {
            get { return u1Hub; }
            set { u1Hub = value; }
        }
        internal float U2Hub
        {
            get { return u2Hub; }
            set { u2Hub = value; }
        }
		internal float Pdyn
		{
			get { return pdyn; }
			set { pdyn = value; }
		}
		internal float PdynPipe
		{
			get { return pdynPipe; }
			set { pdynPipe = value; }
		}
		internal float PdynWhirl
		{
			get { return pdynWhirl; }
			set { pdynWhirl = value; }
		}
		internal float P0Loss
		{
			get { return p0Loss; }
			set { p0Loss = value; }
		}
		internal float DeltaH
		{
			get { return deltaH; }
			set { deltaH = value; }
		}
		internal float Power
		{
			get { return power; }
			set { power = value; }
		}
		internal float Torque
		{
			get { return torque; }
			set { torque = value; }
		}
		internal float LoadParam
		{
			get { return loadParam; }
			set { loadParam = value; }
		}
		internal float PhiMean
		{
			get { return phiMean; }
			set { phiMean = value; }
		}
		internal float PhiHub
		{
			get { return phiHub; }
			set { phiHub = value; }
		}
		internal float LoadMean
		{
			get { return loadMean; }
			set { loadMean = value; }
		}
		internal float LoadHub
		{
			get { return loadHub; }
			set { loadHub = value; }
		}
		internal float EtaTT
		{
			get { return etaTT; }
			set { etaTT = value; }
		}
		internal float EtaTS
		{
			get { return etaTS; }
			set { etaTS = value; }
		}
		internal float EtaTSPipe
		{
			get { return etaTSPipe; }
			set { etaTSPipe = value; }
		}
		internal float DeHallerRotMean
		{
			get { return deHallerRotMean; }
			set { deHallerRotMean = value; }
		}
		internal float DeHallerRotHub
		{
			get { return deHallerRotHub; }
			set { deHallerRotHub = value; }
		}
		internal float DeHallerOGVMean
		{
			get { return deHallerOGVMean; }
			set { deHallerOGVMean = value; }
		}
		internal float DeHallerOGVHub
		{
			get { return deHallerOGVHub; }
			set { deHallerOGVHub = value; }
		}
		internal float MaxRotLoadMean
		{
			get { return maxRotLoadMean; }
			set { maxRotLoadMean = value; }
		}
		/// <summary>
		/// MaxRotLoadHub is the last result property; like the others, it only stores and returns
		/// whatever value was last assigned.
		/// </summary>
		internal float MaxRotLoadHub
		{
			get { return maxRotLoadHub; }
			set { maxRotLoadHub = value; }
		} 
        #endregion
    }
}
