// The video's texture with the filter colour left out: pixels near _FilterfColor are not drawn.
Shader "VideoShader/FilterfColor" {
	Properties {
		_MainTex ("Base (RGB)", 2D) = "white" {}
		_FilterfColor ("Filter Color", Color) = (0, 1, 0, 1)
		_Range ("Range", Range(0, 1)) = 0.3
	}
	SubShader {
		Tags { "Queue" = "Transparent" "RenderType" = "Transparent" }
		Pass {
			CGPROGRAM
			#pragma vertex vert_img
			#pragma fragment frag
			#include "UnityCG.cginc"

			sampler2D _MainTex;
			fixed4 _FilterfColor;
			float _Range;

			fixed4 frag (v2f_img i) : SV_Target {
				fixed4 col = tex2D(_MainTex, i.uv);
				clip(distance(col.rgb, _FilterfColor.rgb) - _Range);
				return col;
			}
			ENDCG
		}
	}
	FallBack "Mobile/Diffuse"
}
