// Stand-in for the framework's art and sound pack (bririlin.unity.ui): blank placeholders read
// from a small descriptor of our own, UTF-8 text, one entry a line (blank lines and lines starting
// with # are skipped), entries appended in order, also over several Load calls:
//   seb COUNT FRAMES LAYERS   COUNT sprite sets of FRAMES frames with LAYERS layers each
//   img COUNT WIDTH HEIGHT    COUNT blank images of that size
//   snd COUNT FRAMES          COUNT sounds that last FRAMES frames when not looping
//   txt INDEX GLYPHS [WIDTH]  sprite set INDEX shows frame n as glyph n of GLYPHS (its characters,
//                             or its comma-separated words when it has a comma), see Seb; WIDTH
//                             is its sprites' width (a number font's cell)
// The entry names given to the constructor select parts of the real packs; a descriptor has no
// parts, so they are not used.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace bririlin.unity.ui
{
	public class ResourceManager
	{
		public Seb[] seb = new Seb[0];
		public Image[] img = new Image[0];
		public SoundBase[] sound = new SoundBase[0];

		public ResourceManager(string imgName, string sebName, string name3, string name4, string name5, string name6, string name7)
		{
		}

		public void Load(string name, int mode)
		{
			Load(File.ReadAllBytes(Path.Combine(UnityEngine.Application.streamingAssetsPath, name)), mode);
		}

		public void Load(byte[] data, int mode)
		{
			List<Seb> sebs = new List<Seb>(seb);
			List<Image> imgs = new List<Image>(img);
			List<SoundBase> sounds = new List<SoundBase>(sound);
			foreach (string line in Encoding.UTF8.GetString(data).Split('\n'))
			{
				string[] f = line.Trim().Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
				if (f.Length == 0 || f[0].StartsWith("#"))
				{
					continue;
				}
				if (f[0] == "txt")
				{
					Seb glyphSeb = sebs[int.Parse(f[1])];
					glyphSeb.glyphs_ = f[2].Contains(',') ? f[2].Split(',') : System.Array.ConvertAll(f[2].ToCharArray(), c => c.ToString());
					for (int n = 0; f.Length > 3 && n < glyphSeb.GetMaxFrame(); n++)
					{
						foreach (int[] sprite in glyphSeb.GetSprites(n))
						{
							sprite[4] = int.Parse(f[3]);
						}
					}
					continue;
				}
				int count = int.Parse(f[1]);
				for (int i = 0; i < count; i++)
				{
					switch (f[0])
					{
					case "seb":
						sebs.Add(new Seb(this, int.Parse(f[2]), int.Parse(f[3])));
						break;
					case "img":
						imgs.Add(Image.CreateImage(int.Parse(f[2]), int.Parse(f[3]), Image.Format.ARGB32, Image.Filter.Default));
						break;
					case "snd":
						sounds.Add(new SoundBase(int.Parse(f[2])));
						break;
					}
				}
			}
			seb = sebs.ToArray();
			img = imgs.ToArray();
			sound = sounds.ToArray();
		}

		// Draws the set's current animation frame.
		public void DrawSeb(Graphics g, float x, float y, int index)
		{
			seb[index].Draw(g, x, y, img);
		}

		public void DrawSeb(Graphics g, float x, float y, int index, int frame)
		{
			seb[index].DrawFrame(g, x, y, img, frame, -1);
		}

		public void DrawSeb(Graphics g, float x, float y, int index, int frame, int layer)
		{
			seb[index].DrawFrame(g, x, y, img, frame, layer);
		}

		public void Dispose()
		{
			foreach (Image i in img)
			{
				i.Dispose();
			}
			seb = new Seb[0];
			img = new Image[0];
			sound = new SoundBase[0];
		}
	}
}
