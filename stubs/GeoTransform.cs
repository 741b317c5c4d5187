// Stand-in for the sonar's geographic transform library (Lornevia.CommonAndInterfaces.GeoTransform).
using System;

namespace Lornevia.CommonAndInterfaces.GeoTransform
{
    public static class Helpers
    {
        public static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }

    /// <summary>
    /// A point or offset in three dimensions.
    /// </summary>
    public struct Vector3
    {
        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
    }
}
