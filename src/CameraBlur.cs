using UnityEngine;

/// <summary>
/// Blurs the camera image in two separable passes, horizontal then vertical, using a Gaussian
/// kernel rebuilt every frame.
/// </summary>
public class CameraBlur : MonoBehaviour
{
    public bool isBlurEnabled
    {
        get
        {
            // Zero strength means pass-through, which also keeps GaussianFunction from dividing by
            // zero.
            return this.blurryness != 0.0f;
        }
    }

    public static float GaussianFunction(float x, float blurryness)
    {
        // first part calculates the distanceNormalizationFactor
        float firstPart = 1 / Mathf.Sqrt(2 * Mathf.PI * blurryness * blurryness);
        // next part calculates the weightOfSample based on distance
        float expPart = -((x * x) / (2 * blurryness * blurryness));
        // combining first with second gives us the weight of a sample 
        return firstPart * Mathf.Exp(expPart);
    }

    /// <summary>
    /// The kernel array is reused across calls and only reallocated when kernelSize changes; sum
    /// returns the total weight so the shader can normalize.
    /// </summary>
    public static float[] CalculateGaussianKernel(out float sum, int kernelSize, float blurryness, ref float[] kernel)
    {
        //if array not exist or its size not equal kernelSize create new array
        if (kernel == null || kernel.Length != kernelSize)
        {
            kernel = new float[kernelSize];
        }
        // Gaussian blur, where we figure out the weights of the samples around the middle of the kernel
        int middle = kernelSize / 2;

        // middle of kernel represents the pixel to get blurred, left from middle represents pixels on the left of the pixel we are currently considering,
        // right from middle the pixels to the right of the displayed pixel 
        sum = 0.0f;

        for (int i = 0; i < kernelSize; i++)
        {
            kernel[i] = GaussianFunction(i - middle, blurryness);
            sum += kernel[i];
        }
        return kernel;
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (this.isBlurEnabled)
        {
            // Each downsample step halves the size, e.g. 1920 >> 1 gives 960.
            var rtW = source.width >> this.downsampleFactor;
            var rtH = source.height >> this.downsampleFactor;

            this.cameraBlurMaterial.EnableKeyword("HORIZONTAL_PASS");
            this.cameraBlurMaterial.DisableKeyword("VERTICAL_PASS");

            // The intermediate texture holds only the horizontal result, so the vertical pass
            // reads it instead of source.
            RenderTexture rtV = RenderTexture.GetTemporary(rtW, rtH);
            Graphics.Blit(source, rtV, this.cameraBlurMaterial);

            this.cameraBlurMaterial.EnableKeyword("VERTICAL_PASS");
            this.cameraBlurMaterial.DisableKeyword("HORIZONTAL_PASS");

            Graphics.Blit(rtV, destination, this.cameraBlurMaterial);

            // Temporaries go back to the pool each frame, or they pile up.
            RenderTexture.ReleaseTemporary(rtV);
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }

    private void LateUpdate()
    {
        if (!this.isBlurEnabled)
        {
            return;
        }
        // first calculate the gaussian kernel based on the parameters
        float sum;
        this.cameraBlurMaterial.SetFloatArray("_GaussianKernel", CalculateGaussianKernel(out sum, this.kernelSize, this.blurryness, ref this.gaussKernel));

        // then set the parameters in the method to the shader
        this.cameraBlurMaterial.SetInt("_GaussianKernelLength", this.kernelSize);
        this.cameraBlurMaterial.SetFloat("_GaussianSum", sum);
    }

    [Range(0, 13)]
    public float blurryness;
    private float[] gaussKernel;
    [Range(0, 3)]
    public int downsampleFactor = 1;
    [Range(1, 100)]
    public int kernelSize = 35;
    public Material cameraBlurMaterial;

}
