/*
 * Adds exception shortcuts to ILog, all written at Error level. Exception logs only the type name
 * and message, e.g. "Load failed: System.IO.IOException: disk full". FullException logs the
 * exception's ToString, which also carries the stack trace and any inner exceptions.
 */
using System;

namespace WELTERIA.Core
{
    public static class LogExtension
    {
        public static void Exception(this ILog log, Exception ex, params string[] tags)
        {
            log.Error(ex.GetType().FullName + ": " + ex.Message, tags);
        }

        public static void Exception(this ILog log, string message, Exception ex, params string[] tags)
        {
            log.Error( message + ": " + ex.GetType().FullName + ": " + ex.Message, tags);
        }

        public static void FullException(this ILog log, Exception ex, params string[] tags)
        {
            log.Error(ex.ToString(), tags);
        }

        public static void FullException(this ILog log, string message, Exception ex, params string[] tags)
        {
            log.Error($"{message}: {ex}", tags);
        }
    }
}
