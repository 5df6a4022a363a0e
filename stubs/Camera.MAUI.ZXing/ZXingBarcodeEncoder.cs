// Stand-in for Camera.MAUI.ZXing (not served here), written from the app's calls: the encoder, handing on to ZXing.Net.
using System.Buffers.Binary;
using System.IO.Compression;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace Camera.MAUI.ZXing;

/// <summary>Encodes a barcode with ZXing.Net and returns it as a PNG image stream.</summary>
public class ZXingBarcodeEncoder : IBarcodeEncoder
{
    public MemoryStream EncodeBarcode(string code, Camera.MAUI.BarcodeFormat format, int width, int height, int margin,
        Color foreground, Color background)
    {
        var writer = new BarcodeWriterPixelData
        {
            Format = Enum.Parse<global::ZXing.BarcodeFormat>(format.ToString()),
            Options = new EncodingOptions { Width = width, Height = height, Margin = margin },
            Renderer = new PixelDataRenderer { Foreground = ToZXing(foreground), Background = ToZXing(background) },
        };
        var pixels = writer.Write(code);
        return Png.Write(pixels.Pixels, pixels.Width, pixels.Height);
    }

    static PixelDataRenderer.Color ToZXing(Color c)
    {
        c.ToRgba(out var r, out var g, out var b, out var a);
        return new PixelDataRenderer.Color(a << 24 | r << 16 | g << 8 | b);
    }
}

/// <summary>A minimal PNG writer for 32-bit BGRA pixels (ZXing's pixel layout).</summary>
static class Png
{
    static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
    {
        var c = (uint)n;
        for (var k = 0; k < 8; k++)
            c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        return c;
    }).ToArray();

    public static MemoryStream Write(byte[] bgra, int width, int height)
    {
        var raw = new byte[height * (width * 4 + 1)];
        for (int y = 0, o = 0; y < height; y++)
        {
            raw[o++] = 0; // filter: none
            for (var x = 0; x < width; x++, o += 4)
            {
                var i = (y * width + x) * 4;
                raw[o] = bgra[i + 2];
                raw[o + 1] = bgra[i + 1];
                raw[o + 2] = bgra[i];
                raw[o + 3] = bgra[i + 3];
            }
        }

        var header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, width);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8; // bit depth
        header[9] = 6; // colour type: RGBA

        var compressed = new MemoryStream();
        using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, leaveOpen: true))
            z.Write(raw);

        var png = new MemoryStream();
        png.Write([0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A]);
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", compressed.ToArray());
        Chunk(png, "IEND", []);
        png.Position = 0;
        return png;
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        Span<byte> word = stackalloc byte[4];
        BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
        s.Write(word);
        var typeAndData = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        s.Write(typeAndData);
        var crc = 0xFFFFFFFFu;
        foreach (var b in typeAndData)
            crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
        BinaryPrimitives.WriteUInt32BigEndian(word, crc ^ 0xFFFFFFFFu);
        s.Write(word);
    }
}
