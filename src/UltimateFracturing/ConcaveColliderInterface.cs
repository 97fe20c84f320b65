/*
 * Groups hull-computation entry points for a fractured object, a logging hook and two sequentially
 * laid out structs for passing decomposition settings and per-hull counts across a native
 * boundary; both ComputeHull overloads return a zero or false result without reading their inputs.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace UltimateFracturing
{
    public static class ConcaveColliderInterface
    {
        /// <summary>
        /// Returns 0 for every input.
        /// </summary>
        public static int ComputeHull( GameObject gameObject, FracturedObject fracturedObject )
        {
            return 0;
        }

        private static bool ComputeHull( GameObject gameObject, FracturedObject.ECCAlgorithm eAlgorithm, int nMaxHulls,
                                    int nMaxHullVertices, int nLegacySteps, bool bVerbose, out int nTotalTrianglesOut )
        {
            // An out parameter must be assigned on every path, so the triangle total is set to 0
            // before returning false.
            nTotalTrianglesOut = 0;
            return false;
        }

        private static void Log( String message )
        {
            Debug.Log( message );
        }

        /// <summary>
        /// Strings passed through this delegate are marshaled as ANSI C strings.
        /// </summary>
        public delegate void LogDelegate( [MarshalAs( UnmanagedType.LPStr )] String message );

        /// <summary>
        /// Sequential layout keeps the declared field order, which a native reader would depend on.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto )]
        private struct SConvexDecompositionInfoInOut
        {
            public UInt32 uMaxHullVertices;
            public UInt32 uMaxHulls;
            public float fPrecision;
            public float fBackFaceDistanceFactor;
            public UInt32 uLegacyDepth;
            public UInt32 uNormalizeInputMesh;
            public UInt32 uUseFastVersion;
            public UInt32 uTriangleCount;
            public UInt32 uVertexCount;
            public int nHullsOut;
        }

        [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto )]
        private struct SConvexDecompositionHullInfo
        {
            public Int32 nVertexCount;
            public Int32 nTriangleCount;
        }
    }
}
