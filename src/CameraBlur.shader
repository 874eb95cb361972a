// The shader to make CameraBlur's material from: blurs _MainTex along x in HORIZONTAL_PASS and along
// y in VERTICAL_PASS with the kernel that CameraBlur.cs hands over, normalized by its sum.
Shader "Hidden/CameraBlur"
{
    SubShader
    {
        Pass
        {
            Cull Off ZWrite Off ZTest Always

            CGPROGRAM
            #pragma vertex vert_img
            #pragma fragment frag
            #pragma multi_compile HORIZONTAL_PASS VERTICAL_PASS
            #include "UnityCG.cginc"

            sampler2D _MainTex;
            float4 _MainTex_TexelSize;
            float _GaussianKernel[100];
            int _GaussianKernelLength;
            float _GaussianSum;

            fixed4 frag(v2f_img i) : SV_Target
            {
            #ifdef HORIZONTAL_PASS
                float2 texel = float2(_MainTex_TexelSize.x, 0);
            #else
                float2 texel = float2(0, _MainTex_TexelSize.y);
            #endif
                float4 color = 0;
                for (int k = 0; k < _GaussianKernelLength; k++)
                {
                    float2 uv = i.uv + (k - _GaussianKernelLength / 2) * texel;
                    color += _GaussianKernel[k] * tex2Dlod(_MainTex, float4(uv, 0, 0));
                }
                return color / _GaussianSum;
            }
            ENDCG
        }
    }
}
