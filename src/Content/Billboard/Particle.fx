// The billboard effect: draws the texture's cell on the quad placed by worldViewProj.
float4x4 worldViewProj;
texture baseTexture;
sampler baseSampler = sampler_state { Texture = <baseTexture>; };

struct VertexOutput
{
    float4 Position : POSITION;
    float2 TextureCoordinate : TEXCOORD0;
};

VertexOutput BillboardVertexShader(float4 position : POSITION, float2 textureCoordinate : TEXCOORD0)
{
    VertexOutput output;
    output.Position = mul(worldViewProj, position);
    output.TextureCoordinate = textureCoordinate;
    return output;
}

float4 BillboardPixelShader(float2 textureCoordinate : TEXCOORD0) : COLOR
{
    return tex2D(baseSampler, textureCoordinate);
}

technique Billboard
{
    pass P0
    {
        VertexShader = compile vs_1_1 BillboardVertexShader();
        PixelShader = compile ps_1_1 BillboardPixelShader();
    }
}
