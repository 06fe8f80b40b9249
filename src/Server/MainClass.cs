using Physics2DDotNet;
using Physics2DDotNet.Shapes;
using Physics2DDotNet.PhysicsLogics;
using Physics2DDotNet.Solvers;
using Physics2DDotNet.Detectors;
using System;
using BattleBots;

namespace Server
{
	class MainClass
	{
		public static void Main (string[] args)
		{
			// Runs until the program is ended: the arena's timer keeps it alive
			Arena arena = new Arena ();
			// Robots are added before Start so the first CommandManager.Start finds them.
			arena.AddRobot (new TestRobot ());
			arena.AddRobot (new TestRobot ());
			arena.Start ();
		}
	}
}
