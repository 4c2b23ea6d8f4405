using System;
using UnityEngine;

namespace Host {
	/// <summary>
	/// What the engine does before the first frame: the scenes of the build and the assets under
	/// Resources, then the first scene.
	/// </summary>
	public static class Boot {
		/// <summary>
		/// Registers every scene builder and the Resources prefabs. Call it again after
		/// EngineHost.Reset, which drops the prefabs.
		/// </summary>
		public static void Register() {
			Scene(FirstSceneBuilder.kName, FirstSceneBuilder.Build);
			Scene(LayoutsScene.kName, LayoutsScene.Build);
			Scene(SoundsScene.kName, SoundsScene.Build);
			Scene(GameScene.kName, GameScene.Build);
			Scene(MenusScene.kName, MenusScene.Build);
			DebugScene.Register();
			AdScenes.Register();
			EngineHost.RegisterPrefab("Menus/NameMenu", Prefabs.NameMenu.gameObject);
		}

		/// <summary>
		/// A scene made by build, whose objects wake once it is all made.
		/// </summary>
		public static void Scene(string name, Action build) {
			EngineHost.RegisterScene(name, delegate {
				Build.Scene(build);
			});
		}

		/// <summary>
		/// Starts the game: the first scene, whose intro loads the rest.
		/// </summary>
		public static void StartGame(bool debug) {
			EngineHost.isDebugBuild = debug;
			StartScene(FirstSceneBuilder.kName);
		}

		/// <summary>
		/// Starts the named scene alone (the first scene starts the game).
		/// </summary>
		public static void StartScene(string name) {
			Session.quit = false;
			Register();
			Application.LoadLevelAdditive(name);
		}
	}
}
