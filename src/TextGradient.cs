/*
 * Vertex effect that colours a UI graphic's vertices by height, from bottomColor at the lowest
 * vertex to topColor at the highest.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class TextGradient : BaseVertexEffect
{
    [SerializeField]
    private Color32 topColor = Color.white;
    [SerializeField]
    private Color32 bottomColor = Color.black;

    public override void ModifyVertices(List<UIVertex> vertexList)
    {
        // Inactive effects and empty meshes leave the vertices unchanged.
        if (!IsActive() ||
            vertexList.Count == 0)
        {
            return;
        }

        int count = vertexList.Count;
        // A single pass finds the lowest and highest vertex, starting both bounds from the first
        // vertex.
        float bottomY = vertexList[0].position.y;
        float topY = vertexList[0].position.y;

        for (int i = 1; i < count; i++)
        {
            float y = vertexList[i].position.y;
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }

        float uiElementHeight = topY - bottomY;

        for (int i = 0; i < count; i++)
        {
            UIVertex uiVertex = vertexList[i];
            // For bottomY 0 and topY 20, a vertex at y 5 gets t = 0.25, a quarter of the way from
            // bottomColor to topColor.
            uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / uiElementHeight);
            vertexList[i] = uiVertex;
        }
    }
}
