// The host's part: creates the script and ticks it once a frame while one short scene plays
// in the stand-in world.
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.IO;

static class Program
{
	static void Main()
	{
		Ped player = new Ped(new Model((int)PedHash.Franklin));
		Vehicle car = new Vehicle(new Model((int)VehicleHash.SultanRS)) { PrimaryColor = VehicleColor.MetallicRed, NumberPlate = "AW 123" };
		Ped cop = new Ped(new Model((int)PedHash.Cop01SMY)) { Position = new Vector3(10, 20, 0) };
		Game.Player.Character = player;
		World.Peds.Add(cop);
		// The only ped near the player is a cop that sees the player.
		Function.Natives[(Hash)0x16EC4839969F784E] = arguments => true;
		Function.Natives[(Hash)0x0267D00AF114F17A] = arguments => true;
		Function.Natives[(Hash)0xE659E47AF827484B] = arguments => true;
		ArrestWarrant.ArrestWarrant script = new ArrestWarrant.ArrestWarrant();
		TextWriter screen = Console.Out;

		Console.WriteLine("-- The player becomes wanted in a car");
		player.CurrentVehicle = car;
		Game.Player.WantedLevel = 2;
		script.DoTick();
		script.DoTick();
		Console.WriteLine("-- The wanted level goes; a cop sees the player in the same car");
		Game.Player.WantedLevel = 0;
		for (int frame = 0; Game.Player.WantedLevel == 0; frame++)
		{
			Console.SetOut(frame % 40 == 0 ? screen : TextWriter.Null);
			script.DoTick();
		}
		Console.SetOut(screen);
		Console.WriteLine("-- Wanted level back: " + Game.Player.WantedLevel);
	}
}
