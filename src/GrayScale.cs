using UnityEngine;

[ExecuteInEditMode]  // EditMode에서 실행되도록

public class GrayScale : MonoBehaviour
{
    public float ScaleAmount = 1.0f;                // 조정할 쉐이더 파라미터
    public Shader CustomShader;                        // 적용할 쉐이더

    private Material CustomMaterial;

    /// <summary>
    /// Created on first use. HideAndDontSave keeps it out of the hierarchy and unsaved, so
    /// OnDisable has to destroy it.
    /// </summary>
    Material material
    {
        get
        {
            if (CustomMaterial == null)
            {
                CustomMaterial = new Material(CustomShader);
                CustomMaterial.hideFlags = HideFlags.HideAndDontSave;
            }

            return CustomMaterial;
        }
    }

    void Start()
    {
        if (!SystemInfo.supportsImageEffects)  // shader가 지원되는 기기가 아니면
        {
            enabled = false;
            return;
        }

        if (!CustomShader || !CustomShader.isSupported)                         // 지정된 쉐이더 파일이 없거나 지원되지 않으면
            enabled = false;
    }

    void OnRenderImage(RenderTexture srcTexture, RenderTexture dstTexture)
    {
        if (CustomShader != null)  // 쉐이더가 지정되었다면
        {
            // "_Amount" must match the property name in the assigned shader.
            material.SetFloat("_Amount", ScaleAmount);   // 값 전달
            Graphics.Blit(srcTexture, dstTexture, material);  // 쉐이더를 적용해서 그림을 출력
        }
        else
        {
            // With no shader, the image is copied unchanged so the camera still produces output.
            Graphics.Blit(srcTexture, dstTexture);
        }
    }

    // Update is called once per frame
    void Update()
    {
        ScaleAmount = Mathf.Clamp(ScaleAmount, 0.0f, 1.0f);  // 0~1 사이의 범위를 벗어나지 않도록 방지
    }

    void OnDisable()
    {
        if (CustomMaterial)
        {
            // DestroyImmediate because this also runs in edit mode, where Destroy is not allowed.
            DestroyImmediate(CustomMaterial);  // 메모리에서 제거
        }
    }
}
