using NLog;

namespace Common.Logging
{
    public static class NLogLogger
    {
        static NLogLogger() { }

        public static bool LoadConfiguration(string configFile)
        {
            // Null or empty path skips loading and reports false, leaving the current NLog
            // configuration untouched.
            if (!string.IsNullOrEmpty(configFile))
            {
                var logFactory = LogManager.LoadConfiguration(configFile);
                if(logFactory != null)
                    return true;
            }
            return false;
        }
                
        public static Logger GetLogger(Logger getCurrentClassLogger)
        {
            // Returns the caller's logger unchanged; null passes straight through.
            return getCurrentClassLogger;
        }
    }
}
