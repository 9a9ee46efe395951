/*
 * Encodes a string as a QR code with ZXing's BarcodeWriter, using the UTF-8 character set and a
 * margin of one module. It then copies the resulting Color32 pixels into a new Texture2D.
 */
using UnityEngine;
using ZXing;
using ZXing.QrCode;
using ZXing.Common;

namespace JalbeRix
{
public static class QRCodeDraw
{
    public static Texture2D GenerateQRImage(string content, int width, int height)
    {
        width = 256;
        height = 256;
        BarcodeWriter writer = new BarcodeWriter();
        EncodingOptions options = new EncodingOptions
        {
            Width = width,
            Height = height,
            Margin = 1
        };
        options.Hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8"); //设置生成图片的字符集格式
        writer.Format = BarcodeFormat.QR_CODE;
        writer.Options = options;
        Color32[] pixels = writer.Write(content);
        Texture2D tex = new Texture2D(width, height);
        tex.SetPixels32(pixels);
        // Apply uploads the pixels set above, so the texture shows them when drawn.
        tex.Apply();
        return tex;
    }
}
}
