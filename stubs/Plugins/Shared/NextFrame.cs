// Part of the outside-library stand-ins (not a library of its own): the service stand-ins
// (billing, ads, sign-in) give their answers through this on the next frame, as the services
// answered after the call had returned. A hidden object, kept across scene loads, made on first
// use, runs the queued answers from its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PluginStandIns
{
	internal class NextFrame : MonoBehaviour
	{
		private static NextFrame instance;
		private readonly List<Action> queued = new List<Action>();

		internal static void Run(Action answer)
		{
			if (instance == null)
			{
				GameObject holder = new GameObject("PluginStandInAnswers");
				DontDestroyOnLoad(holder);
				instance = holder.AddComponent<NextFrame>();
			}
			instance.queued.Add(answer);
		}

		private void Update()
		{
			Action[] now = queued.ToArray();
			queued.Clear();
			foreach (Action answer in now)
			{
				try
				{
					answer();
				}
				catch (Exception e)
				{
					// As the engine does with a failing script: report it and go on with the rest.
					Console.Error.WriteLine(e);
				}
			}
		}
	}
}
