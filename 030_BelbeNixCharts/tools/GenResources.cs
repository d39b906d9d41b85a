// Writes the blank placeholder resources that the designers and CursorManager read and the tree lacks.
// Run from 030_BelbeNixCharts: mcs -r:System.Drawing -r:System.Windows.Forms tools/GenResources.cs && mono tools/GenResources.exe
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Runtime.Serialization;
using System.Windows.Forms;

// Stands for an ImageListStreamer (Mono cannot serialise one): the "Data" an ImageList stream holds,
// "MSFt" and run-length pairs over an image list header and a 24-bit bitmap of the images side by side.
[Serializable]
class ImageStream : ISerializable
{
	int count, size;
	public ImageStream(int count, int size) { this.count = count; this.size = size; }
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		MemoryStream bmp = new MemoryStream();
		new Bitmap(size * count, size, PixelFormat.Format24bppRgb).Save(bmp, ImageFormat.Bmp);
		MemoryStream raw = new MemoryStream();
		BinaryWriter w = new BinaryWriter(raw);
		w.Write((short)0x4C49); w.Write((short)0x101); w.Write((short)count); w.Write((short)count);
		w.Write((short)count); w.Write((short)size); w.Write((short)size); w.Write(-1); w.Write((short)0);
		w.Write(new byte[8]);
		byte[] b = bmp.ToArray();
		Array.Clear(b, 34, 4);                              // biSizeImage 0: the reader adds it to bfSize
		w.Write(b);
		MemoryStream rle = new MemoryStream();
		rle.Write(new byte[] { (byte)'M', (byte)'S', (byte)'F', (byte)'t' }, 0, 4);
		foreach (byte v in raw.ToArray()) { rle.WriteByte(1); rle.WriteByte(v); }
		info.SetType(typeof(ImageListStreamer));
		info.AddValue("Data", rle.ToArray());
	}
}

class GenResources
{
	static Bitmap Blank(int size)
	{
		Bitmap b = new Bitmap(size, size, PixelFormat.Format32bppArgb);
		using (Graphics g = Graphics.FromImage(b)) g.Clear(Color.Transparent);
		return b;
	}

	// A 32x32 monochrome cursor (transparent), hot spot at the centre.
	static byte[] Cursor()
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write((short)0); w.Write((short)2); w.Write((short)1);
		w.Write((byte)32); w.Write((byte)32); w.Write((byte)0); w.Write((byte)0);
		w.Write((short)16); w.Write((short)16);
		int size = 40 + 8 + 128 + 128;
		w.Write(size); w.Write(22);
		w.Write(40); w.Write(32); w.Write(64); w.Write((short)1); w.Write((short)1);
		w.Write(0); w.Write(256); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
		w.Write(0); w.Write(0x00FFFFFF);
		w.Write(new byte[128]);                              // XOR mask
		byte[] and = new byte[128];
		for (int i = 0; i < and.Length; i++) and[i] = 0xFF;  // AND mask: all transparent
		w.Write(and);
		return ms.ToArray();
	}

	static void Resx(string path, Action<ResXResourceWriter> fill)
	{
		using (ResXResourceWriter w = new ResXResourceWriter(path)) fill(w);
	}

	static void Main()
	{
		Resx("src/Resource1.resx", w => {
			foreach (string n in new[] { "Circle", "Cross", "CrossBold", "Filled_Circle", "Rectagular", "restore" })
			{
				w.AddResource(n, Blank(8));
				foreach (int s in new[] { 8, 16, 32 }) w.AddResource(n + "_" + s, Blank(s));
			}
		});
		Resx("src/Properties/ChartControl.Resources.resx", w => {
			w.AddResource("link", Blank(16));
			w.AddResource("unlink", Blank(16));
		});
		using (Bitmap b = Blank(16))
		{
			Icon icon = Icon.FromHandle(b.GetHicon());
			foreach (string f in new[] { "ChangePaneOrderDialog", "FormSpaceToRight", "ValueAxisProperties" })
				Resx("src/" + f + ".resx", w => w.AddResource("$this.Icon", icon));
		}
		Resx("src/ChartHUDControl.resx", w => w.AddResource("imageList.ImageStream", new ImageStream(2, 16)));
		Directory.CreateDirectory("src/Cursors");
		File.WriteAllBytes("src/Cursors/ZoomIn.cur", Cursor());
		File.WriteAllBytes("src/Cursors/ZoomOut.cur", Cursor());
		Blank(16).Save("src/Cursors/Move.bmp", ImageFormat.Bmp);
		Blank(16).Save("src/Cursors/egg.jpg", ImageFormat.Jpeg);
	}
}
