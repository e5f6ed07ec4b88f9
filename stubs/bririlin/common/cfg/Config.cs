// Replacement for the framework's settings (bririlin.common.cfg.Config): the flags the code reads as
// Config.X. The game sets its values in a subclass (cfg.MyConfig) under the same names; on first
// use, Config copies every public static field of its subclasses into the field of the same name
// and type here, so Config.X reads the game's value. Fields the game does not set keep the
// defaults below.
using System.Reflection;

namespace bririlin.common.cfg
{
	public class Config
	{
		public static bool DEBUG = false;
		public static bool PTW = false;
		public static bool PRINT = false;
		public static bool DEBUG_CMD = false;
		public static bool DEBUG_FAST = false;
		public static bool DEBUG_SLOW = false;
		public static bool DEBUG_MONEYUP = false;
		public static bool FPS_UNLIMITED = false;
		public static bool SHOW_DEBUG = false;
		public static bool SHOW_FPS = false;
		public static bool SHOW_MEM = false;
		public static bool REGIST_ENABLE = false;
		public static bool TRIAL_VERSION = false;
		public static string BASE64_PUBLIC_KEY = string.Empty;
		/// <summary>The language index (see Language.Get); -1 = not chosen.</summary>
		public static int LANGUAGE = -1;
		/// <summary>Images drawn so far; the renderer stand-in draws none, so it stays 0.</summary>
		public static int drawImageCount_;

		static Config()
		{
			foreach (Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.IsDynamic)
				{
					continue;
				}
				System.Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (System.Type type in types)
				{
					if (type != null && type.IsSubclassOf(typeof(Config)))
					{
						CopyFrom(type);
					}
				}
			}
		}

		private static void CopyFrom(System.Type sub)
		{
			foreach (FieldInfo field in sub.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
			{
				FieldInfo own = typeof(Config).GetField(field.Name, BindingFlags.Public | BindingFlags.Static);
				if (own != null && own.FieldType == field.FieldType && !own.IsLiteral && !own.IsInitOnly)
				{
					own.SetValue(null, field.GetValue(null));
				}
			}
		}
	}
}
