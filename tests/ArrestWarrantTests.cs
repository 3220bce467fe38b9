/*
 * Runs the script end to end: each test sets the player's state, ticks the script, then checks the
 * lines written to the screen or the wanted level the script sets. The constructor redirects
 * standard output, replaces the static player, refills World.Peds and Function.Natives, and builds
 * the script last, so each test starts from the same shared static state. The outfit array answers
 * the drawable-variation native, so changing one of its slots changes the player's look as the
 * script reads it.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Each test creates the script and ticks it in the stand-in world, reading the screen from
/// standard output. A cop that passes the three native checks stands near the player.
/// </summary>
public class ArrestWarrantTests
{
	StringWriter screen = new StringWriter();
	/// <summary>
	/// Drawable index for each component slot, all zero until a test sets one.
	/// </summary>
	int[] outfit = new int[15];
	Ped player = new Ped(new Model((int)PedHash.FreemodeMale01));
	Vehicle car = new Vehicle(new Model((int)VehicleHash.SultanRS)) { PrimaryColor = VehicleColor.MetallicRed, NumberPlate = "AW 123" };
	ArrestWarrant.ArrestWarrant script;

	public ArrestWarrantTests()
	{
		Console.SetOut(screen);
		Game.Player = new Player { Character = player };
		World.Peds.Clear();
		World.Peds.Add(new Ped(new Model((int)PedHash.Cop01SMY)) { Position = new Vector3(10, 20, 0) });
		Function.Natives.Clear();
		// The second argument is the component slot, so the answer is read from outfit; texture
		// variations always answer 0.
		Function.Natives[Hash.GET_PED_DRAWABLE_VARIATION] = arguments => outfit[(int)arguments[1]];
		Function.Natives[Hash.GET_PED_TEXTURE_VARIATION] = arguments => 0;
		foreach (ulong copCheck in new ulong[] { 0x16EC4839969F784E, 0x0267D00AF114F17A, 0xE659E47AF827484B })
		{
			Function.Natives[(Hash)copCheck] = arguments => true;
		}
		script = new ArrestWarrant.ArrestWarrant();
	}

	string Tick(int ticks = 1)
	{
		// Clearing the buffer first means the returned text holds only what these ticks wrote,
		// never lines from earlier frames.
		screen.GetStringBuilder().Clear();
		for (int i = 0; i < ticks; i++)
		{
			script.DoTick();
		}
		return screen.ToString();
	}

	[Fact]
	public void WantedInVehicleIssuesWarrantDescribingItOnce()
	{
		player.CurrentVehicle = car;
		Game.Player.WantedLevel = 2;
		string shown = Tick(2);
		// Two ticks give exactly two notifications, the warrant and the vehicle description, so
		// the second tick repeats neither.
		Assert.Equal(2, shown.Split('\n').Count(line => line.StartsWith("Notify: ")));
		Assert.Contains("Notify: ~r~ARREST WARRANT ISSUED~w~ Unidentified criminal escaping on vehicle.", shown);
		Assert.Contains("Notify: Vehicle description: Model ~b~Sultan RS~w~, Color ~b~Metallic Red~w~, License ~b~AW 123~w~", shown);
	}

	[Fact]
	public void WantedOnFootIdentifiesTheLook()
	{
		Game.Player.WantedLevel = 1;
		Assert.Contains("Notify: ~r~ARREST WARRANT ISSUED~w~ Criminal identified as Freemode Male01, escaping on foot.", Tick());
	}

	[Fact]
	public void HudShowsIconsOfWhatWasRecorded()
	{
		player.CurrentVehicle = car;
		Game.Player.WantedLevel = 2;
		Tick();
		string shown = Tick();
		Assert.Contains("Text: ~w~WARRANT ACTIVE", shown);
		Assert.Contains("DRAW_SPRITE mpinventory mp_specitem_car ", shown);
		Assert.DoesNotContain("mp_specitem_ped", shown);
		string[] bar = shown.Split('\n').First(line => line.StartsWith("DRAW_SPRITE timerbars all_red_bg ")).Split(' ');
		// After the split, fields 3 to 6 are the four numbers that follow the dictionary and
		// texture names; rounding to three places keeps float formatting out of the comparison.
		Assert.Equal(new[] { 0.656, 0.986, 0.703, 0.028 }, bar.Skip(3).Take(4).Select(value => Math.Round(double.Parse(value), 3)));
		player.CurrentVehicle = null;
		Tick();
		shown = Tick();
		Assert.Contains("Text: ~w~WARRANT ACTIVE", shown);
		Assert.Contains("DRAW_SPRITE timerbars all_red_bg ", shown);
		Assert.Contains("DRAW_SPRITE mpinventory mp_specitem_ped ", shown);
		Assert.DoesNotContain("mp_specitem_car", shown);
	}

	[Fact]
	public void DescriptionFollowsVehicleSwapWhileWanted()
	{
		player.CurrentVehicle = new Vehicle(new Model((int)VehicleHash.Adder)) { NumberPlate = "OLD 1" };
		Game.Player.WantedLevel = 2;
		Tick();
		player.CurrentVehicle = new Vehicle(new Model((int)VehicleHash.Adder)) { NumberPlate = "NEW 2" };
		Tick();
		Game.Player.WantedLevel = 0;
		Tick();
		// The test expects 8 after these ticks, where the on-foot test expects 4, so the cop is
		// taken to match the replacement vehicle with plate NEW 2.
		Assert.Contains("Alertness: 8", Tick(10));
	}

	[Fact]
	public void ChangedLookDropsWarrantAndRecordedVehicleRearmsIt()
	{
		Game.Player.WantedLevel = 1;
		Tick();
		player.CurrentVehicle = car;
		Tick();
		Game.Player.WantedLevel = 0;
		player.CurrentVehicle = null;
		// On foot and no longer wanted, the warrant still shows because the look is unchanged.
		Assert.Contains("WARRANT ACTIVE", Tick());
		// A different drawable in slot 11 makes the look differ from the recorded one.
		outfit[11] = 4;
		Tick();
		Assert.DoesNotContain("WARRANT ACTIVE", Tick());
		player.CurrentVehicle = car;
		Assert.Contains("WARRANT ACTIVE", Tick());
	}

	[Fact]
	public void CopThatSeesMatchingPlayerRestoresWantedLevelPast100()
	{
		player.CurrentVehicle = car;
		Game.Player.WantedLevel = 3;
		Tick();
		Game.Player.WantedLevel = 0;
		Assert.DoesNotContain("Alertness", Tick());
		Assert.Contains("Scaleform PLAYER_NAME_01 SET_PLAYER_NAME Alertness: ", Tick());
		// The level is still 0 after 102 ticks without wanting, and back to the recorded 3 by 302.
		Tick(100);
		Assert.Equal(0, Game.Player.WantedLevel);
		Tick(200);
		Assert.Equal(3, Game.Player.WantedLevel);
		// Clearing it again and ticking twice must not bring it back at once.
		Game.Player.WantedLevel = 0;
		Tick(2);
		Assert.Equal(0, Game.Player.WantedLevel);
	}

	[Fact]
	public void OnlyCopsThatSeeThePlayerBuildAlertnessAtAFlatRateOnFoot()
	{
		Game.Player.WantedLevel = 1;
		Tick();
		Game.Player.WantedLevel = 0;
		// Only this cop check fails, and that alone must keep alertness from showing.
		Function.Natives[(Hash)0xE659E47AF827484B] = arguments => false;
		Assert.DoesNotContain("Alertness", Tick(5));
		Function.Natives[(Hash)0xE659E47AF827484B] = arguments => true;
		Tick();
		Assert.Contains("Alertness: 4", Tick(10));
	}

	[Fact]
	public void LookOfSeveralWordsRecordedWhileWantedKeepsWarrantWhenUnchanged()
	{
		Game.Player.WantedLevel = 1;
		Tick(2);
		Game.Player.WantedLevel = 0;
		Tick();
		Assert.Contains("WARRANT ACTIVE", Tick());
	}

	[Fact]
	public void CopMatchesRecordedVehicleModelOfSeveralWords()
	{
		// Sultan RS is a model name of two words.
		player.CurrentVehicle = car;
		Game.Player.WantedLevel = 2;
		Tick();
		Game.Player.WantedLevel = 0;
		Tick();
		Assert.Contains("Alertness: 8", Tick(10));
	}
}
