using System.Collections.Generic;
using System.Linq;
using Controllers;
using Example;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// Plays through the example host as a player does and reads its printed state.
    /// </summary>
    public static class Play
    {
        public static Dictionary<string, string> Menus(params string[] commands) => Run("", commands);

        /// <summary>
        /// Level 1 built from the map, rows from y = 0 down and columns from x = -10.
        /// </summary>
        public static Dictionary<string, string> Level(string map, params string[] commands)
        {
            return Run(map, new[] { "click LevelSelectionMenu LoadLevel 1", "step 2" }.Concat(commands).ToArray());
        }

        /// <summary>
        /// The LevelController of level 1 built from the map.
        /// </summary>
        public static LevelController Controller(string map)
        {
            new Host(map.Split('\n')).Run("click LevelSelectionMenu LoadLevel 1");
            return Object.FindObjectsOfType<LevelController>()[0];
        }

        public static Dictionary<string, string> Run(string map, string[] commands)
        {
            var host = new Host(map.Split('\n'));
            foreach (var command in commands)
            {
                host.Run(command);
            }
            return host.Run("print").Split('\n').Where(l => l.Contains(": ")).Select(l => l.Split(": ", 2))
                .GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.First()[1]);
        }
    }
}
