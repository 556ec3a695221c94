/*
 * Wraps one NLog logger, created once in the static constructor, behind static methods for each
 * level so callers log without holding a logger.
 */
using System;
using NLog;

namespace ObnoNor
{
    public static class TelleLix
    {
        private static Logger logger;

        public static void Error(string msg)
        {
            logger.Error(msg);
        }

        public static void Error(Exception ex)
        {
            // Passes an empty message, so the entry carries only what the configured layout
            // renders from the exception.
            logger.Error(ex, string.Empty);
        }

        public static void Debug(string msg)
        {
            logger.Debug(msg);
        }

        public static void Fatal(string msg)
        {
            logger.Fatal(msg);
        }

        public static void Fatal(Exception ex)
        {
            logger.Fatal(ex, string.Empty);
        }

        public static void Info(string msg)
        {
            logger.Info(msg);
        }

        public static void Warn(string msg)
        {
            logger.Warn(msg);
        }

        public static void Trace(string msg)
        {
            logger.Trace(msg);
        }

        static TelleLix()
        {
            // GetCurrentClassLogger names the logger after this class, so every entry shares one
            // logger name whichever class called.
            logger = LogManager.GetCurrentClassLogger();
        }
    }
}
