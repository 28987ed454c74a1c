/*
 * Wraps UnityEngine.Debug drawing, break and logging calls behind ConditionalAttribute, so the
 * compiler drops each call site unless one of the listed symbols is defined where the caller is
 * compiled. Drawing and Log need DEBUG_LEVEL_LOG, UNITY_EDITOR or DEVELOPMENT_BUILD. LogWarning
 * also passes under DEBUG_LEVEL_WARN, and LogError, Break and DebugBreak also pass under
 * DEBUG_LEVEL_WARN or DEBUG_LEVEL_ERROR. Arguments at a dropped call site are not evaluated, so
 * work done to build a message is skipped too.
 */
using System.Diagnostics;
using UnityEngine;

namespace UnityMock
{
    public static class Debug
    {
        /// <summary>
        /// Returns false regardless of build type, so code that checks this instead of
        /// UnityEngine.Debug.isDebugBuild always takes the non-debug path.
        /// </summary>
        public static bool isDebugBuild
        {
            get { return false; }
        }

        /// <summary>
        /// Any one listed symbol keeps the call. The method body itself is always compiled; only
        /// the call sites are affected.
        /// </summary>
        [Conditional("DEBUG_LEVEL_LOG"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
            UnityEngine.Debug.DrawLine(start, end, color, duration);
        }

        [Conditional("DEBUG_LEVEL_LOG"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
            UnityEngine.Debug.DrawLine(start, end, color);
        }

        [Conditional("DEBUG_LEVEL_LOG"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void DrawLine(Vector3 start, Vector3 end)
        {
            UnityEngine.Debug.DrawLine(start, end);
        }

        [Conditional("DEBUG_LEVEL_LOG"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
            UnityEngine.Debug.DrawRay(start, dir, color);
        }

        [Conditional("DEBUG_LEVEL_LOG"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void DrawRay(Vector3 start, Vector3 dir)
        {
            UnityEngine.Debug.DrawRay(start, dir);
        }

        [Conditional("DEBUG_LEVEL_LOG"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
            UnityEngine.Debug.DrawRay(start, dir, color, duration);
        }

        /// <summary>
        /// Listed under every level symbol, so a break still compiles in when DEBUG_LEVEL_ERROR is
        /// the only level symbol defined.
        /// </summary>
        [Conditional("DEBUG_LEVEL_LOG"), Conditional("DEBUG_LEVEL_WARN"), Conditional("DEBUG_LEVEL_ERROR"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void Break()
        {
            UnityEngine.Debug.Break();
        }

        [Conditional("DEBUG_LEVEL_LOG"), Conditional("DEBUG_LEVEL_WARN"), Conditional("DEBUG_LEVEL_ERROR"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void DebugBreak()
        {
            UnityEngine.Debug.DebugBreak();
        }

        [Conditional("DEBUG_LEVEL_LOG"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        /// <summary>
        /// Object resolves to UnityEngine.Object through the using directives, matching the context
        /// parameter that UnityEngine.Debug expects.
        /// </summary>
        [Conditional("DEBUG_LEVEL_LOG"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void Log(object message, Object context)
        {
            UnityEngine.Debug.Log(message, context);
        }

        /// <summary>
        /// Kept under all three level symbols, so errors stay logged in builds that define only
        /// DEBUG_LEVEL_ERROR.
        /// </summary>
        [Conditional("DEBUG_LEVEL_LOG"), Conditional("DEBUG_LEVEL_WARN"), Conditional("DEBUG_LEVEL_ERROR"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        [Conditional("DEBUG_LEVEL_LOG"), Conditional("DEBUG_LEVEL_WARN"), Conditional("DEBUG_LEVEL_ERROR"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void LogError(object message, Object context)
        {
            UnityEngine.Debug.LogError(message, context);
        }

        /// <summary>
        /// Warnings drop out when DEBUG_LEVEL_ERROR is the only level symbol defined.
        /// </summary>
        [Conditional("DEBUG_LEVEL_LOG"), Conditional("DEBUG_LEVEL_WARN"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void LogWarning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        [Conditional("DEBUG_LEVEL_LOG"), Conditional("DEBUG_LEVEL_WARN"), Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public static void LogWarning(object message, Object context)
        {
            UnityEngine.Debug.LogWarning(message, context);
        }
    }
}
