/*
 * Error reported with a plugin result. err is the framework code (ERR, SDKErrNo,
 * Enumerators.ErrorCode; 0 means success) and channelErrno the code of the underlying SDK.
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class SDKError
    {
        public int err;
        public int channelErrno;
        public string errmsg;

        public SDKError()
        {}

        public SDKError(int err, int channelErrno, string errmsg)
        {
            this.err = err;
            this.channelErrno = channelErrno;
            this.errmsg = errmsg;
        }

        public override string ToString()
        {
            return string.Format("[SDKError err:{0} channelErrno:{1} errmsg:{2}]", err, channelErrno, errmsg);
        }
    }
}
