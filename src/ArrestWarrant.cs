/*
 * Issues an "arrest warrant" while the player is wanted and keeps it active after the wanted level
 * clears, so police can re-identify the player. Each tick it records the player's vehicle model,
 * colour and plate, or the ped model and clothing. Once the wanted level drops to zero, the
 * warrant stays on as long as the player still looks the same or stays in the recorded vehicle.
 * During that time, each qualifying nearby ped builds per-handle alertness from how many recorded
 * traits still match. Crossing 100 restores the last wanted level. All of this state lives in
 * fields that persist across ticks.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ArrestWarrant
{
	public class ArrestWarrant : Script
	{

       	/// <summary>
       	/// Subscribes the tick and key handlers and builds the HUD elements, placed as pixel
       	/// offsets from the bottom-right of UI.WIDTH/UI.HEIGHT; each Sprite requests its texture
       	/// dictionary when it is created.
       	/// </summary>
       	public ArrestWarrant()
		{
            Tick += OnTick;
			KeyDown += OnKeyDown;

			carSprite = new Sprite("mpinventory", "mp_specitem_car", new System.Drawing.Point(UI.WIDTH - 200 , UI.HEIGHT - 20), new Size(20, 20));
			pedSprite = new Sprite("mpinventory", "mp_specitem_ped", new System.Drawing.Point(UI.WIDTH - 180 , UI.HEIGHT - 20), new Size(20, 20));
			gradientTimer = new Sprite("timerbars", "all_red_bg", new System.Drawing.Point(UI.WIDTH - 890 , UI.HEIGHT - 20), new Size(900, 20));
            wantedHud = new UIText("~w~WARRANT ACTIVE", new System.Drawing.Point(UI.WIDTH - 155, UI.HEIGHT - 20), 0.4f);
		}

		void OnTick(object sender, EventArgs e)
		{
			Ped playerPed = Game.Player.Character;
			int wantedLevel = Game.Player.WantedLevel;

			// Getting back into the recorded vehicle turns the warrant back on, even after it was
			// cleared.
			if (_vehicle != null && playerPed.IsInVehicle(_vehicle))
			{
				_warrantActive = true;
			}
			// While the player is wanted, all alertness and scaleform entries are dropped, so each
			// warrant period after the wanted level clears starts from scratch; lastWanted keeps
			// the level to restore later.
			if (wantedLevel > 0)
			{
				lastWanted = wantedLevel;
				_copAlertness.Clear();
				_copBars.Clear();
			}

            if (_warrantActive)
			{
				Function.Call<string>((Hash)0x198D161F458ECC7F);
                wantedHud.Draw();
				gradientTimer.Draw();
				if(!string.IsNullOrEmpty(_pedModel))
				{
					pedSprite.Draw();
				}
				if(playerPed.IsInVehicle() && playerPed.CurrentVehicle == _vehicle)
				{
					carSprite.Draw();
				}
				// Compares the 15 clothing components against the snapshot taken when an on-foot
				// warrant was issued; if they differ or the model changed, the warrant ends only
				// when there is no wanted level and the player is not in the recorded vehicle.
				int[] checkDrw = new int[drawablesArray.Length], checkTxt = new int[texturesArray.Length];
				for (int i = 0; i < drawablesArray.Length; i++)
				{
					checkDrw[i] = Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, playerPed, i);
					checkTxt[i] = Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, playerPed, i);
				}
				if (!checkDrw.SequenceEqual(drawablesArray) || !checkTxt.SequenceEqual(texturesArray) || SplitCamelCase(((PedHash)playerPed.Model.Hash).ToString()) != _pedModel)
				{
					if (wantedLevel == 0)
					{
						if (_vehicle == null)
						{
							_warrantActive = false;
						}
						else
						{
							if (!playerPed.IsInVehicle(_vehicle))
							{
								_warrantActive = false;
							}
						}
					}
				}				
			}

			// While wanted, the description is refreshed every tick, so it reflects the last
			// vehicle or ped model seen before the wanted level cleared.
			if (Game.Player.WantedLevel != 0 && !Function.Call<bool>((Hash)0x0A6EB355EE14A2DB, Game.Player))
			{
			    if (playerPed.IsInVehicle())
				{
					_vehicleUsed = ((VehicleHash)playerPed.CurrentVehicle.Model.Hash).ToString();
					_vehicleColor = SplitCamelCase(playerPed.CurrentVehicle.PrimaryColor.ToString());
					_vehiclePlate = playerPed.CurrentVehicle.NumberPlate;
					_vehicle = playerPed.CurrentVehicle;
				}
				else
				{
					_pedModel = SplitCamelCase(((PedHash)playerPed.Model.Hash).ToString());
				}
			}

			// Setting _warrantActive makes the notifications fire once per warrant rather than
			// every tick.
			if (wantedLevel > 0 && !_warrantActive) 
			{
                if (playerPed.IsInVehicle())
				{
					Function.Call<string>((Hash)0x198D161F458ECC7F);
					string vehicleUsed = ((VehicleHash)playerPed.CurrentVehicle.Model.Hash).ToString();
					string vehicleColor = SplitCamelCase(playerPed.CurrentVehicle.PrimaryColor.ToString());
					string vehiclePlate = playerPed.CurrentVehicle.NumberPlate;
					string message1 = "~r~ARREST WARRANT ISSUED~w~\nUnidentified criminal escaping on vehicle.";
					string message2 = string.Format("Vehicle description: Model ~b~{0}~w~, Color ~b~{1}~w~, License ~b~{2}~w~", SplitCamelCase(vehicleUsed), vehicleColor, vehiclePlate);
					UI.Notify(message1);
					UI.Notify(message2);
					_vehicleUsed = vehicleUsed;
					_vehicleColor = vehicleColor;
					_vehiclePlate = vehiclePlate;
					_vehicle = playerPed.CurrentVehicle;
					_warrantActive = true;
				}
				else
				{
					Function.Call<string>((Hash)0x198D161F458ECC7F);
					string pedModel = ((PedHash)playerPed.Model.Hash).ToString();
					string message = string.Format("~r~ARREST WARRANT ISSUED~w~\nCriminal identified as {0}, escaping on foot.", SplitCamelCase(pedModel));
					UI.Notify(message);
					_pedModel = SplitCamelCase(pedModel);
					for (int i = 0; i < drawablesArray.Length; i++)
					{
						drawablesArray[i] = Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, playerPed, i);
						texturesArray[i] = Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, playerPed, i);
					}
					_warrantActive = true;
				}
			}
			else if (wantedLevel == 0 && _warrantActive)
			{
				Ped[] peds = World.GetNearbyPeds(playerPed, 80f);
				foreach(Ped ped in peds)
				{
					bool isTargeted = Function.Call<bool>((Hash)0x0267D00AF114F17A, ped, playerPed);
                    if (IsPedCop(ped) && isTargeted && Function.Call<bool>((Hash)0xE659E47AF827484B, ped))
					{
						// A ped's first qualifying tick only creates its entry at 1 and loads its
						// scaleform; gains start on the next tick.
						if (_copBars.ContainsKey(ped.Handle) && _copAlertness.ContainsKey(ped.Handle))
						{
							if (playerPed.IsInVehicle())
							{
								// Each matching trait adds to the gain, for example the same
								// model, plate and ped model with a different colour gives
								// 0.3+0.2+0.1 = 0.6 per tick, so from 1 it passes 100 after about
								// 166 ticks; on foot it is a flat 0.3, about 331 ticks.
								float alertnessGain = 0;
								if (((VehicleHash)playerPed.CurrentVehicle.Model.Hash).ToString() == _vehicleUsed)
								{
									alertnessGain += 0.3f;
								}
								if (playerPed.CurrentVehicle.NumberPlate == _vehiclePlate)
								{
									alertnessGain += 0.2f;
								}
								if (SplitCamelCase(playerPed.CurrentVehicle.PrimaryColor.ToString()) == _vehicleColor)
								{
									alertnessGain += 0.2f;
								}
								if (SplitCamelCase(((PedHash)playerPed.Model.Hash).ToString()) == _pedModel)
								{
									alertnessGain += 0.1f;
								}
								_copAlertness[ped.Handle] += alertnessGain;
							}
							else
							{
								_copAlertness[ped.Handle] += 0.3f;
							}

							_copBars[ped.Handle].CallFunction("SET_PLAYER_NAME", ("Alertness: " + _copAlertness[ped.Handle].ToString("##")));
							
							Vector3 diffCoordinates = playerPed.Position - ped.Position;
							// 57.29578 converts the arctangent from radians to degrees; only its
							// absolute value is used as the billboard's Z rotation.
							float angle = (float)(57.29578 * Math.Atan(diffCoordinates.X / diffCoordinates.Y));
							_copBars[ped.Handle].Render3D(ped.Position + new Vector3(0, 0, 2), new Vector3(0, 0, Math.Abs(angle)), new Vector3(6, 3, 1));

							// Restoring the wanted level makes the next tick see wantedLevel > 0
							// and clear all alertness entries.
							if (_copAlertness[ped.Handle] > 100f)
							{
								Game.Player.WantedLevel = lastWanted;
							}
						}
						else
						{
							_copBars.Add(ped.Handle, new Scaleform());
							_copAlertness.Add(ped.Handle, 1f);	
							_copBars[ped.Handle].Load("PLAYER_NAME_01");						
						}
					}
				}
			}
		}

		bool IsPedCop(Ped ped)
		{
			// Passes a box 4 units on each side, centred on the ped, to the native check.
			Vector3 point = ped.Position + new Vector3(2f, 2f, 2f);
			Vector3 point2 = ped.Position - new Vector3(2, 2, 2);

			return Function.Call<bool>((Hash)0x16EC4839969F784E, point.X, point.Y, point.Z, point2.X, point2.Y, point2.Z);
		}

		void OnKeyDown(object sender, KeyEventArgs e)
        {
		}

		/// <summary>
		/// Inserts a space before each capital letter inside a word, for example "MetallicBlack"
		/// becomes "Metallic Black"; the first alternative splits a run of capitals just before the
		/// capital that starts the next word.
		/// </summary>
		string SplitCamelCase(string s)
        {
            return Regex.Replace(s, @"(\B[A-Z]+?(?=[A-Z][^A-Z])|\B[A-Z]+?(?![A-Z]))", " $1");
        }

		string _vehicleUsed;
		string _vehicleColor;
		string _vehiclePlate;
		Vehicle _vehicle = null;
		string _pedModel;
		Sprite gradientTimer;
		Sprite carSprite;
		Sprite pedSprite;
		bool _warrantActive;
		int lastWanted = 0;
		UIText wantedHud;
		Dictionary<int, float> _copAlertness = new Dictionary<int, float>();
		Dictionary<int, Scaleform> _copBars = new Dictionary<int, Scaleform>();
		/// <summary>
		/// One slot per ped component index 0 to 14, filled when an on-foot warrant is issued.
		/// </summary>
		int[] drawablesArray = new int[15];
		int[] texturesArray = new int[15];
	}
}
