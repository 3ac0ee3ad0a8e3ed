// Stand-in for the Vector3 extension namespaces the scripts import (SACBC, SAL, PELNOTEC): ChangeZ and ToVector2,
// each only where an importing file calls it. GameManager imports SACBC and SAL and calls ChangeZ, so ChangeZ is in
// SACBC alone and SAL holds only what lets its `using` compile. TouchManager imports PELNOTEC and calls both.
using UnityEngine;

namespace SACBC
{
    public static class VectorExtensions
    {
        public static Vector3 ChangeZ(this Vector3 vector, float z)
        {
            return new Vector3(vector.x, vector.y, z);
        }
    }
}

namespace SAL
{
    internal static class SALUnused
    {
    }
}

namespace PELNOTEC
{
    public static class VectorExtensions
    {
        public static Vector3 ChangeZ(this Vector3 vector, float z)
        {
            return new Vector3(vector.x, vector.y, z);
        }

        public static Vector2 ToVector2(this Vector3 vector)
        {
            return new Vector2(vector.x, vector.y);
        }
    }
}
