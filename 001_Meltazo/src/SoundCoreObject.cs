using System;
using CTSndCrLib;

namespace Meltazo
{
    /// <summary>
    /// A Sound Core session on one endpoint. Controls are addressed by their MeltazoControlID name,
    /// which is the device's parameter name.
    /// </summary>
    public class SoundCoreObject
    {
        internal CTSndCrSession Session;
        internal CTSoundCore._etContext Context;

        public SoundCoreObject(string ACLSID, string AEndpointID)
            : this(ACLSID, AEndpointID, null)
        {
        }

        internal SoundCoreObject(string ACLSID, string AEndpointID, CTSndCrNotifyProc ANotifyProc)
        {
            // The endpoint ID is kept even when Open fails.
            GetEndpointID = AEndpointID;
            Session = CTSndCrSession.Open(ACLSID, AEndpointID, ANotifyProc);
            // Context is set only when a session opened; otherwise it keeps its default.
            if (Session != null) Context = Session.Context;
        }

        public string GetEndpointID { get; private set; }

        public bool IsInitialized
        {
            get { return Session != null; }
        }

        /// <summary>
        /// Gives up control of the endpoint and closes the session.
        /// </summary>
        public void Uninitialize()
        {
            if (Session == null) return;
            Session.Close();
            // With Session null, IsInitialized is false, a second call does nothing, and
            // Get/SetParam return false.
            Session = null;
        }

        public bool GetParamBool(MeltazoControlID AID, out bool AValue)
        {
            double Value;
            bool Result = GetParam(AID, out Value);
            // Any non-zero value reads as true. On failure GetParam leaves 0, so the result is
            // false.
            AValue = Value != 0;
            return Result;
        }

        public bool SetParamBool(MeltazoControlID AID, bool AValue)
        {
            return SetParam(AID, AValue ? 1 : 0);
        }

        internal bool GetParam(MeltazoControlID AID, out double AValue)
        {
            CTSndCrParamType Type;
            // An out parameter must be assigned even when the session is missing and
            // Session.GetParam is never called.
            AValue = 0;
            // The parameter name is the enum member's name.
            return Session != null && Session.GetParam(AID.ToString(), out AValue, out Type);
        }

        internal bool SetParam(MeltazoControlID AID, double AValue)
        {
            return Session != null && Session.SetParam(AID.ToString(), AValue);
        }
    }
}
