/*
 * Picks random enemy ship types from a weighted table until a strength budget is nearly spent.
 * Each ship is created by reflection through its (int, GravityWarsGame) constructor, and its pilot
 * level is set. The first ships get rising construction indexes, and later ones get 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GravityWars
{
	public static class EnemyRandomizer
    {
        struct ShipType
        {
            public Type shipType;
            public float shipStrength;
        }


        /// <summary>
        /// Each type listed here must have a public constructor taking (int, GravityWarsGame), or
        /// the reflection step finds none.
        /// </summary>
        static ShipType[] ShipTypes =
		{
			new ShipType{shipType = typeof(Guppy), shipStrength = 2},
			new ShipType{shipType = typeof(Drone), shipStrength = 2.2f},
			new ShipType{shipType = typeof(BeamSlinger), shipStrength = 3.5f},
			new ShipType{shipType = typeof(Scout), shipStrength = 6},
			new ShipType{shipType = typeof(Fighter), shipStrength = 10},
			new ShipType{shipType = typeof(StealthShip), shipStrength = 15},
			new ShipType{shipType = typeof(SpaceHopper), shipStrength = 13},
			new ShipType{shipType = typeof(Cruiser), shipStrength = 20},
			new ShipType{shipType = typeof(SuperCruiser), shipStrength = 24},
		};


        public static List<SpaceShip> GetRandomEnemies(float maxTotalStrength, int pilotLevel)
        {
            //returns a list of a random number of random enemies (of random index),
            //such that the sum strength of all ships is 'maxTotalStrength'
            List<SpaceShip> ships = new List<SpaceShip>();
            // The first three ships get indexes 2, 3 and 4. From the fourth ship on, the check
            // below forces 0.
            int index = 2;
            float strengthRemaining = maxTotalStrength;

            do
            {
				// Compares the truncated strength, so BeamSlinger's 3.5 fits a budget of 3.
				var possibilities = ShipTypes.Where(t => (int)t.shipStrength <= strengthRemaining);
				ShipType pickedShip = possibilities.ElementAt(GravityWarsGame.r.Next(possibilities.Count()));
                int shipIndex = index;

                //if you pick levels too high, it gets really hard.
                if (index > 4 || (pickedShip.shipType == typeof(Drone)))
                {
                    // Drones are always built with index 0.
                    shipIndex = 0;
                }

				var c = pickedShip.shipType.GetConstructor(new Type[] { typeof(int), typeof(GravityWarsGame) });
				SpaceShip s = (SpaceShip)c.Invoke(new object[] { shipIndex, GravityWarsGame.ThisGame });

                s.Pilot.Level = pilotLevel;

                ships.Add(s);

                // Subtracts the truncated strength. For example, a budget of 12 that picks Scout
                // (6), then Guppy (2), then BeamSlinger (3) ends at 1 and stops, because the loop
                // only continues while the remainder exceeds the smallest strength, 2.
                strengthRemaining -= (int)pickedShip.shipStrength;
                index++;
            }
            while (strengthRemaining > ShipTypes.OrderBy(s => s.shipStrength).First().shipStrength);
            return ships;
        } 


    }

}
