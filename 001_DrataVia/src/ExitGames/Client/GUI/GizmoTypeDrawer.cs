/*
 * Draws one Unity gizmo of the chosen shape at a point, in the given color. Size is the cube's
 * edge length and the sphere's diameter, so size 2 gives a sphere of radius 1.
 */
namespace ExitGames.Client.GUI
{
    using UnityEngine;

    public class GizmoTypeDrawer
    {
        public static void Draw(Vector3 center, GizmoType type, Color color, float size)
        {
            Gizmos.color = color;
            // A GizmoType value with no case here draws nothing, but Gizmos.color has already been
            // changed.
            switch (type)
            {
                case GizmoType.Cube:
                    Gizmos.DrawCube(center, Vector3.one * size);
                    break;

                case GizmoType.Sphere:
                    Gizmos.DrawSphere(center, size * 0.5f);
                    break;

                case GizmoType.WireCube:
                    Gizmos.DrawWireCube(center, Vector3.one * size);
                    break;

                case GizmoType.WireSphere:
                    Gizmos.DrawWireSphere(center, size * 0.5f);
                    break;

            }
        }
    }
}
