/*
 * Log sink that reports every level as enabled and returns true for each message without writing
 * it anywhere.
 */
using System;
using MvvmCross.Logging;

namespace Ellalia.Mobile.Droid
{
    public class DebugTrace : IMvxLog
    {
        public bool IsLogLevelEnabled(MvxLogLevel logLevel)
        {
            return true;
        }



        public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null,
            params object[] formatParameters)
        {
            return true;
        }
    }
}
