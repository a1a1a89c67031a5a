/*
 * Static single-precision constants for pi, half pi and two pi.
 */
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

namespace DrataVia
{
    public static class MathHelper
    {
        public const float Pi = 3.1415927f;
        public const float HalfPi = 1.5707964f;
        public const float TwoPi = 6.28318548f;
    }
}
