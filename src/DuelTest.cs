/*
 * Static state for an automated balance test that pits pairs of ship types from ShipTypes against
 * each other and appends each pair's totals to a log file. InitializeTests starts with alien index
 * 5 and ET index 1. Each SetupNextTest call logs the finished pair, counts the ET index down to 0,
 * then moves to the next lower alien, paired with every type listed below it. InitializeDuel
 * resets the public counters that callers add to during the duels.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GravityWars
{
	public static class DuelTest
	{
		public struct ShipTypeData
		{
			public Type shipType;
			public int initialCount;
		}

		public static float TotalAliens;
		public static float TotalETs;
		public static bool VictorChanged;
		public static Alliance LastVictor;
		public static Type AlienType;
		public static int NumAliens;
		public static Type ETType;
		/// <summary>
		/// The list order matters: a pair is chosen by index, and each entry gives the number of
		/// ships that side starts with.
		/// </summary>
		public static ShipTypeData[] ShipTypes = new ShipTypeData[]
		{
			new ShipTypeData(){
				shipType = typeof(Drone),
				initialCount = 8,
			},
			new ShipTypeData(){
				shipType = typeof(Guppy),
				initialCount = 8,
			},
			new ShipTypeData(){
				shipType = typeof(BeamSlinger),
				initialCount = 8,
			},
			new ShipTypeData(){
				shipType = typeof(Scout),
				initialCount = 6,
			},
			new ShipTypeData(){
				shipType = typeof(Fighter),
				initialCount = 6,
			},
			new ShipTypeData(){
				shipType = typeof(StealthShip),
				initialCount = 4,
			},
			new ShipTypeData(){
				shipType = typeof(SpaceHopper),
				initialCount = 4,
			},
			new ShipTypeData(){
				shipType = typeof(Cruiser),
				initialCount = 3,
			},
			new ShipTypeData(){
			  shipType = typeof(SuperCruiser),
				initialCount = 2,
			},
		};

		public static int NumETs = 8;
		public static int AlienIndex;
		public static int ETIndex;
		public static int numDuels = 0;
		public static bool TestsComplete = false;
		public static int ValidDuels = 0;
		public static int ValidDuelsPerTest = 10;
		public static int TestCount = 0;

		public static void InitializeTests()
		{
			TestCount++;
			// Start: StealthShip (5) against Guppy (1). The next step is Drone (0), then Fighter
			// (4) against indices 3 down to 0.
			AlienIndex = 5;
			ETIndex = 1;
			InitializeDuel();
		}

		static void InitializeDuel()
		{
			AlienType = ShipTypes[AlienIndex].shipType;
			ETType = ShipTypes[ETIndex].shipType;
			NumAliens = ShipTypes[AlienIndex].initialCount;
			NumETs = ShipTypes[ETIndex].initialCount;
			numDuels = 0;
			ValidDuels = 0;
			TotalAliens = 0;
			TotalETs = 0;
			VictorChanged = false;
			LastVictor = Alliance.invalid;
		}

		public static void SetupNextTest()
		{
			SaveResults();
			TestCount++;

			// Final pair: alien 1 (Guppy) against ET 0 (Drone). The next call sets TestsComplete.
			if (ETIndex > 0)
			{
				// Go to next test for this alien
				ETIndex--;
			}
			else
			{
				// Go to next alien, all ships less than him
				if (AlienIndex > 1)
				{
					// Go to next alien
					AlienIndex--;
					// Next etindex = alienindex - 1
					ETIndex = AlienIndex - 1;
				}
				else
				{
					// Returns without calling InitializeDuel, so the last pair's types and totals
					// stay in place.
					TestsComplete = true;
					return;
				}
			}
			InitializeDuel();
		}

		static void SaveResults()
		{
			string logPath = "log.txt";

			// AppendText creates the file in the working directory if it does not exist.
			StreamWriter file = System.IO.File.AppendText(logPath);
			// The alien side is written by short type name, the ET side by Type.ToString, which
			// gives the full namespaced name. The float division gives Infinity or NaN, not an
			// exception, when TotalETs is zero.
			string line = AlienType.Name + ": " + TotalAliens.ToString() + " " + ETType.ToString() + ": " +
				TotalETs.ToString() + " Ratio: " + (TotalAliens / TotalETs).ToString() + "\r\n";
			file.WriteLine(line);
			file.Close();
			file.Dispose();
		}
	}
}
