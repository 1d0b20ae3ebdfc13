/*
 * Loads an NLog configuration file and passes loggers through unchanged.
 */
using NLog;

namespace Common.Logging
{
    public static class NLogLogger
    {
        public static bool LoadConfiguration(string configFile)
        {
            if (!string.IsNullOrEmpty(configFile))
            {
                if (LogManager.LoadConfiguration(configFile) != null)
                    return true;
            }
            // Reached for a null or empty path, or a null load result.
            return false;
        }
                
        public static Logger GetLogger(Logger logger)
        {
            return logger;
        }
    }
}
