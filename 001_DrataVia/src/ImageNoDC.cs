/*
 * Image that draws nothing: Start clears its sprite and material, and the mesh and material
 * updates are empty.
 */
using UnityEngine.UI;

public class ImageNoDC : Image
{
    protected override void Start()
    {
        // We don't need Start Material
        this.material = null;
        this.overrideSprite = null;
        this.sprite = null;
    }

    protected override void UpdateMaterial()
    {
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
    }

}
