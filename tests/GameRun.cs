// Runs one game from main.Main through the example's Host, as the example program runs it, in an
// assembly load context of its own: each run starts with the game's static state fresh.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace tests
{
	public sealed class GameRun
	{
		sealed class Context : AssemblyLoadContext
		{
			protected override Assembly Load(AssemblyName name)
			{
				if (name.Name == "Game" || name.Name == "Stubs" || name.Name == "Example")
				{
					return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
				}
				return null;
			}
		}

		readonly Assembly example_;
		public readonly string SaveDir;
		public readonly StringWriter Output = new StringWriter();
		public readonly dynamic Host;

		/// <summary>Starts a game on saveDir (a fresh folder when null) and runs it to the title menu.</summary>
		public GameRun(string saveDir = null)
		{
			SaveDir = saveDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			example_ = new Context().LoadFromAssemblyName(new AssemblyName("Example"));
			Host = Activator.CreateInstance(example_.GetType("example.Host"), SaveDir, Output);
			Host.Start();
			Until("スタート");
		}

		/// <summary>A new game on the first slot, the ship named name, through the intro talk to the play screen.</summary>
		public static GameRun NewGame(string name = "テスト")
		{
			GameRun game = new GameRun();
			game.Run("key ok\ntype " + name + "\nkey ok");
			game.Until("ようこそ");
			game.Run("key ok\nwait 20\nkey ok\nwait 20\nkey ok\nwait 5");
			return game;
		}

		/// <summary>Runs the example's script commands, one a line; fails on a failed until.</summary>
		public void Run(string script)
		{
			foreach (string line in script.Split('\n'))
			{
				if (!Host.Run(line))
				{
					throw new Exception("script stopped at: " + line + "\n" + Output);
				}
			}
		}

		public void Until(string text, int frames = 2000)
		{
			Run("until " + text + " " + frames);
		}

		/// <summary>A static of the game's code: the type's full name and a static method or field.</summary>
		public dynamic Static(string type, string member)
		{
			Type t = Assembly(type).GetType(type, true);
			MethodInfo m = t.GetMethod(member, Type.EmptyTypes);
			return m != null ? m.Invoke(null, null) : t.GetField(member).GetValue(null);
		}

		public dynamic AppData => Static("main.AppData", "GetInstance");

		Assembly Assembly(string type)
		{
			foreach (Assembly a in AssemblyLoadContext.GetLoadContext(example_).Assemblies)
			{
				if (a.GetType(type) != null) return a;
			}
			throw new ArgumentException(type);
		}
	}
}
