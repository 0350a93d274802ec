// The game's scenes, built in code as their Unity scenes would hold them.
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		static GameObject Mark(GameObject parent, string name, float x, float y)
		{
			GameObject mark = Boot.Child(parent, name);
			mark.transform.localPosition = new Vector3(x, y, 0);
			return mark;
		}

		public static void Register()
		{
			Engine.RegisterScene("SceneLoading", () =>
			{
				var text = new GameObject("loadingText").AddComponent<EasyFontTextMesh>();
				var texture = new GameObject("loadingTexture").AddComponent<SpriteRenderer>();
				Boot.Make<LoadingGUIController>("LoadingGUIController", c =>
				{
					Boot.Set(c, "loadingText", text);
					Boot.Set(c, "loadingTexture", texture);
				});
			});
			Engine.RegisterScene("SceneMenu", () =>
			{
				Boot.Make<MenuController>("MenuController");
				Boot.Make<MenuGUIController>("MenuGUIController");
			});
			Engine.RegisterScene("SceneMap", () => { });
			Engine.RegisterScene("SceneStage", () =>
			{
				// The playfield: the marks are read as world positions, so the root stays at the origin.
				Boot.Make<Stage2DController>("Stage2DController", stage =>
				{
					GameObject root = stage.gameObject;
					Mark(root, "MarkTopLeft", -4, 6);
					Mark(root, "MarkBottomRight", 4, -7);
					Mark(root, "MarkStart", 0, 4);
					Mark(root, "_LeftCollider", -4.5f, 0).AddComponent<BoxCollider>().size = new Vector3(1, 20, 1);
					Mark(root, "_RightCollider", 4.5f, 0).AddComponent<BoxCollider>().size = new Vector3(1, 20, 1);
					// Past each side, a trigger counts the gamer's jump out of the playfield.
					foreach (GameObject side in new[] { Mark(root, "_LeftJumpOutTrigger", -5.5f, 0), Mark(root, "_RightJumpOutTrigger", 5.5f, 0) })
					{
						BoxCollider trigger = side.AddComponent<BoxCollider>();
						trigger.size = new Vector3(1, 20, 1);
						trigger.isTrigger = true;
						side.AddComponent<JumpOutTriggerObject>();
					}
					Mark(root, "StageHolder", 0, 0);
				});
				Boot.Make<StageGUIController>("StageGUIController");
			});
			Engine.RegisterScene("SceneTiters", () => Boot.Make<TitersGUIController>("TitersGUIController"));
		}
	}
}
