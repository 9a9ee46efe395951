// Stand-in for ZXing.Net's Unity binding (ZXing.BarcodeWriter over Color32[]), which NuGet lacks; encoding hands on to the ZXing.Net package.
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Color32Renderer();
        }
    }

    /// <summary>Turns the bit matrix into pixels, bottom row first as a Texture2D holds them: dark modules black, light ones white.</summary>
    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            Color32[] pixels = new Color32[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    byte v = matrix[x, y] ? (byte)0 : (byte)255;
                    pixels[(matrix.Height - 1 - y) * matrix.Width + x] = new Color32(v, v, v, 255);
                }
            }
            return pixels;
        }
    }
}
