// The game's scenes, built in code as their Unity scenes would hold them.
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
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
			Engine.RegisterScene("SceneStage", () => { });
			Engine.RegisterScene("SceneTiters", () => { });
		}
	}
}
