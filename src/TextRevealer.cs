/*
 * Reveals the TextMeshPro text one visible character at a time on start. Each character fades in
 * while it hops up and back down along a half sine wave. A character finishes its hop before the
 * next one starts. The edits go straight into the text's mesh vertex and colour arrays and are
 * pushed with UpdateVertexData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TextRevealer : MonoBehaviour{

    public float jumpDuration;
    public float jumpStartOffset;
    public float fadeDuration;
    public float characterJumpMultiplier;
    public float FadeSpeed = 1.0f;
    public float jumpSpeed = 1.0f;

    void Start(){
        StartCoroutine(ShowText());
    }

    IEnumerator ShowText(){
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
        // The mesh is rebuilt first so that textInfo holds current character and vertex data.
        text.ForceMeshUpdate();
        TMP_TextInfo textInfo = text.textInfo;
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < textInfo.characterCount; i++) {
            if (textInfo.characterInfo[i].isVisible) {
                int materialIndex = textInfo.characterInfo[i].materialReferenceIndex;
                Color32[] newVertexColors = textInfo.meshInfo[materialIndex].colors32;
                Vector3[] vertices = textInfo.meshInfo[materialIndex].vertices;
                Vector3[] originalVerticesPositions = new Vector3[4];
                int vertexIndex = textInfo.characterInfo[i].vertexIndex;
                // Each character quad has four vertices. Their rest positions are saved so the
                // offsets are applied to them rather than added up frame after frame.
                System.Array.Copy(vertices, vertexIndex, originalVerticesPositions, 0, 4);
                
                // jumpStartOffset starts the hop partway along. For example, 0.5 begins near the
                // peak, since sin(0.5π) is 1.
                float tJump = jumpStartOffset;
                float tFade = 0f;
                while (tJump < 1f) {
                    // tJump runs up to 1, so the offset sin(tJump·π) comes back to zero. With
                    // jumpDuration 0.5 and 0.02 s frames, it rises 0.04 per frame.
                    tJump += Mathf.Min(Time.deltaTime / jumpDuration, 1f);
                    // Fade is tracked separately and capped at 1. A fadeDuration longer than the
                    // hop therefore leaves the character partly transparent once it lands.
                    tFade = Mathf.Min(tFade + Time.deltaTime/fadeDuration, 1f);
                    byte alpha = (byte)Mathf.Clamp((int)(tFade * 255), 0, 255);
                    float offset = characterJumpMultiplier * Mathf.Sin(tJump * Mathf.PI);
                    Vector3 verticesOffset = new Vector2(0, offset);
                    newVertexColors[vertexIndex + 0].a = alpha;
                    newVertexColors[vertexIndex + 1].a = alpha;
                    newVertexColors[vertexIndex + 2].a = alpha;
                    newVertexColors[vertexIndex + 3].a = alpha;

                    vertices[vertexIndex + 0] = originalVerticesPositions[0] + verticesOffset;
                    vertices[vertexIndex + 1] = originalVerticesPositions[1] + verticesOffset;
                    vertices[vertexIndex + 2] = originalVerticesPositions[2] + verticesOffset;
                    vertices[vertexIndex + 3] = originalVerticesPositions[3] + verticesOffset;

                    text.UpdateVertexData();
                    yield return null;
                }
                // The positions are put back and pushed to the mesh, so the last character lands
                // too.
                vertices[vertexIndex + 0] = originalVerticesPositions[0];
                vertices[vertexIndex + 1] = originalVerticesPositions[1];
                vertices[vertexIndex + 2] = originalVerticesPositions[2];
                vertices[vertexIndex + 3] = originalVerticesPositions[3];
                text.UpdateVertexData();
            }
        }
    }
}
