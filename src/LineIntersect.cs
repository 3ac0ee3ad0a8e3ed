/*
 * Tests whether two segments, each given as two points, cross. Intersect returns true only when
 * each segment's endpoints lie strictly on opposite sides of the other segment's line, so touching
 * or collinear segments give false.
 */
using UnityEngine;

public class LineIntersect
    {
    public static bool Intersect(Vector2[] point_1, Vector2[] point_2)
    {
        // Find CrossProduct on point_1
        float crossProduct_1 = CrossProduct(point_1[0], point_1[1], point_2[0], point_2[1]);

        //Find CrossProduct on point_2
        float crossProduct_2 = CrossProduct(point_2[0], point_2[1], point_1[0], point_1[1]);

        // Checking sense of rotation
        if ((crossProduct_1 < 0) && (crossProduct_2 < 0))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private static float CrossProduct(Vector2 P1, Vector2 P2, Vector2 P3, Vector2 P4)
    {
        Vector2 vector_1 = new Vector2(P4.x - P1.x, P4.y - P1.y);
        Vector2 vectorC = new Vector2(P2.x - P1.x, P2.y - P1.y);

        float cp1 = vector_1.x * vectorC.y - vector_1.y * vectorC.x;

        Vector2 vector_2 = new Vector2(P3.x - P1.x, P3.y - P1.y);

        float cp2 = vector_2.x * vectorC.y - vector_2.y * vectorC.x;

        // A negative product means P3 and P4 lie on opposite sides of the line through P1 and P2.
        // For example, (0,0)-(2,0) against (1,1) and (1,-1) gives -2 * 2 = -4.
        return cp1 * cp2;
    }

}
