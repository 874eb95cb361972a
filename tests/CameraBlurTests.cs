/*
 * Drives CameraBlur the way the engine would: it sends the private LateUpdate and OnRenderImage
 * messages by reflection, then checks the kernel handed to the material and the blits recorded in
 * Graphics.Calls. xUnit creates a new instance for each test, so each test starts from blurryness
 * 5, kernel size 35, downsample 1 and 640x480 textures.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CameraBlurTests
{
    private readonly CameraBlur blur = new CameraBlur { blurryness = 5, kernelSize = 35, downsampleFactor = 1, cameraBlurMaterial = new Material() };
    private readonly RenderTexture source = new RenderTexture(640, 480);
    private readonly RenderTexture destination = new RenderTexture(640, 480);

    public CameraBlurTests()
    {
        // Graphics.Calls is static and is cleared only by its reader. Without this, calls from
        // earlier tests would shift the indices the assertions read.
        Graphics.Calls.Clear();
    }

    // The engine sends these private messages by name.
    private void Send(string message, params object[] args)
    {
        typeof(CameraBlur).GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this.blur, args);
    }

    [Fact]
    public void KernelIsSymmetricSumsToSumAndReusesItsArray()
    {
        float sum;
        float[] kernel = null;
        // kernel starts null, and the Same assertion below shows the method fills the ref argument
        // and returns that array.
        float[] weights = CameraBlur.CalculateGaussianKernel(out sum, 35, 5, ref kernel);

        Assert.Same(kernel, weights);
        Assert.Equal(35, weights.Length);
        Assert.Equal(weights, weights.Reverse());
        // With 35 weights, index 17 is the middle one, which must be the peak.
        Assert.True(weights[17] > weights[16]);
        Assert.Equal(weights.Sum(), sum, 4);
        // Same length with a different blurryness reuses the array. Length 9 returns a new array,
        // and the ref argument is then updated to that new array.
        Assert.Same(weights, CameraBlur.CalculateGaussianKernel(out sum, 35, 2, ref kernel));
        Assert.Equal(9, CameraBlur.CalculateGaussianKernel(out sum, 9, 2, ref kernel).Length);
        Assert.NotSame(weights, kernel);
    }

    [Fact]
    public void LateUpdateHandsTheKernelToTheMaterial()
    {
        this.Send("LateUpdate");

        float sum;
        float[] kernel = null;
        // Recomputing with the same size and blurryness must give equal values. Equal compares
        // contents because the material stores a copy of the array.
        CameraBlur.CalculateGaussianKernel(out sum, 35, 5, ref kernel);
        Assert.Equal(kernel, this.blur.cameraBlurMaterial.GetFloatArray("_GaussianKernel"));
        Assert.Equal(35, this.blur.cameraBlurMaterial.GetInt("_GaussianKernelLength"));
        Assert.Equal(sum, this.blur.cameraBlurMaterial.GetFloat("_GaussianSum"));
    }

    [Fact]
    public void BlurBlitsHorizontallyToADownsampledTemporaryThenVertically()
    {
        this.Send("OnRenderImage", this.source, this.destination);

        Assert.Equal(3, Graphics.Calls.Count);
        RenderCall horizontal = Graphics.Calls[0], vertical = Graphics.Calls[1], release = Graphics.Calls[2];
        RenderTexture temporary = horizontal.Destination;
        Assert.Same(this.source, horizontal.Source);
        // With downsampleFactor 1, the 640x480 source gives a 320x240 temporary.
        Assert.Equal(new[] { 320, 240 }, new[] { temporary.width, temporary.height });
        // Keywords are snapshot at each blit, so HORIZONTAL_PASS must be turned off before the
        // vertical pass.
        Assert.Equal(new[] { "HORIZONTAL_PASS" }, horizontal.Keywords);
        Assert.Same(temporary, vertical.Source);
        Assert.Same(this.destination, vertical.Destination);
        Assert.Equal(new[] { "VERTICAL_PASS" }, vertical.Keywords);
        Assert.Null(release.Destination);
        Assert.Same(temporary, release.Source);
    }

    [Fact]
    public void ZeroBlurrynessFrameHandsNoNaNAndBlitsSourceStraightToDestination()
    {
        // Zero blurryness must still give no NaN in the kernel or the sum. The frame must be a
        // single plain blit with no temporary texture and no keywords.
        this.blur.blurryness = 0;
        this.Send("LateUpdate");
        this.Send("OnRenderImage", this.source, this.destination);

        Material material = this.blur.cameraBlurMaterial;
        // The ?? treats a kernel that was never set as empty, so this check passes either way.
        Assert.DoesNotContain(float.NaN, material.GetFloatArray("_GaussianKernel") ?? new float[0]);
        Assert.False(float.IsNaN(material.GetFloat("_GaussianSum")));
        RenderCall blit = Assert.Single(Graphics.Calls);
        Assert.Same(this.source, blit.Source);
        Assert.Same(this.destination, blit.Destination);
        Assert.Empty(blit.Keywords);
    }
}
