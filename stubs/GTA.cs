// Stand-in for the ScriptHookVDotNet 2 API and the game: only the members that src/ calls.
// The host fills Game.Player, World.Peds and Function.Natives; what the game would show is
// written as one line to standard output, which stands for the screen.
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GTA
{
	public abstract class Script
	{
		public event EventHandler Tick;
		public event KeyEventHandler KeyDown;

		/// <summary>
		/// Called by the host once a frame.
		/// </summary>
		public void DoTick()
		{
			Tick?.Invoke(this, EventArgs.Empty);
		}
	}

	public static class Game
	{
		public static Player Player { get; set; } = new Player();
	}

	public class Player
	{
		public Ped Character { get; set; }
		public int WantedLevel { get; set; }
	}

	public class Model
	{
		public Model(int hash)
		{
			Hash = hash;
		}

		public int Hash { get; }
	}

	public abstract class Entity
	{
		static int _lastHandle;

		protected Entity(Model model)
		{
			Handle = ++_lastHandle;
			Model = model;
		}

		public int Handle { get; }
		public Model Model { get; set; }
		public Vector3 Position { get; set; }
	}

	public class Ped : Entity
	{
		public Ped(Model model) : base(model)
		{
		}

		public Vehicle CurrentVehicle { get; set; }

		public bool IsInVehicle()
		{
			return CurrentVehicle != null;
		}

		public bool IsInVehicle(Vehicle vehicle)
		{
			return CurrentVehicle != null && CurrentVehicle == vehicle;
		}
	}

	public class Vehicle : Entity
	{
		public Vehicle(Model model) : base(model)
		{
		}

		public VehicleColor PrimaryColor { get; set; }
		public string NumberPlate { get; set; }
	}

	public enum VehicleColor
	{
		MetallicBlack,
		MetallicRed,
		Blue
	}

	public enum PedHash
	{
		Franklin = 1,
		FreemodeMale01 = 2,
		Cop01SMY = 3
	}

	public enum VehicleHash
	{
		Adder = 101,
		SultanRS = 102,
		Police = 103
	}

	public static class World
	{
		public static List<Ped> Peds { get; } = new List<Ped>();

		public static Ped[] GetNearbyPeds(Ped ped, float radius)
		{
			return Peds.Where(other =>
			{
				Vector3 d = other.Position - ped.Position;
				return other != ped && d.X * d.X + d.Y * d.Y + d.Z * d.Z <= radius * radius;
			}).ToArray();
		}
	}

	public static class UI
	{
		public const int WIDTH = 1280;
		public const int HEIGHT = 720;

		public static void Notify(string message)
		{
			Console.WriteLine("Notify: " + message.Replace("\n", " "));
		}
	}

	public class UIText
	{
		string _caption;

		/// <summary>
		/// This stub ignores position and scale and keeps only the caption, unlike
		/// ScriptHookVDotNet, which draws the text at that point and size.
		/// </summary>
		public UIText(string caption, Point position, float scale)
		{
			_caption = caption;
		}

		public void Draw()
		{
			Console.WriteLine("Text: " + _caption);
		}
	}

	public class Scaleform
	{
		string _name;

		/// <summary>
		/// This stub always returns true, unlike the library, whose result reports whether the
		/// movie loaded.
		/// </summary>
		public bool Load(string name)
		{
			_name = name;
			return true;
		}

		public void CallFunction(string function, params object[] arguments)
		{
			Console.WriteLine("Scaleform " + _name + " " + function + " " + string.Join(" ", arguments));
		}

		/// <summary>
		/// This stub ignores rotation and scale, unlike the library, which draws the movie with
		/// them.
		/// </summary>
		public void Render3D(Vector3 position, Vector3 rotation, Vector3 scale)
		{
			Console.WriteLine("Scaleform " + _name + " at " + position.X + " " + position.Y + " " + position.Z);
		}
	}
}

namespace GTA.Math
{
	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}
	}
}

namespace GTA.Native
{
	public enum Hash : ulong
	{
		GET_PED_DRAWABLE_VARIATION = 1,
		GET_PED_TEXTURE_VARIATION = 2,
		REQUEST_STREAMED_TEXTURE_DICT = 3,
		DRAW_SPRITE = 4
	}

	public static class Function
	{
		/// <summary>
		/// The game's answers, by native; a native that has none answers default(T).
		/// </summary>
		public static Dictionary<Hash, Func<object[], object>> Natives { get; } = new Dictionary<Hash, Func<object[], object>>();

		public static T Call<T>(Hash hash, params object[] arguments)
		{
			Func<object[], object> answer;
			return Natives.TryGetValue(hash, out answer) ? (T)answer(arguments) : default(T);
		}

		public static void Call(Hash hash, params object[] arguments)
		{
			Console.WriteLine(hash + " " + string.Join(" ", arguments));
		}
	}
}
