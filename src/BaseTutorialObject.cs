/*
 * Shows localized tutorial text, filling each label from the entity's matching locale key at
 * ReInit and again whenever the language changes.
 */
using UnityEngine;
using static GameEntities;

public class BaseTutorialObject : BaseGameObject<TutorialObjectEntity> {

    public EasyFontTextMesh[] lables;

    public override void SetupScript(TutorialObjectEntity entity, Vector3 position, float angle)
    {
        base.SetupScript(entity, position, angle);

        // Unsubscribing first keeps a repeated setup from adding the handler twice.
        LocaleResources.OnLanguageChanged -= SetLocales;
        LocaleResources.OnLanguageChanged += SetLocales;
    }

    void OnDestroy()
    {
        // Detaches from the static event so it no longer calls into a destroyed object.
        LocaleResources.OnLanguageChanged -= SetLocales;
    }

    private void SetLocales()
    {
        // Labels pair with keys by index; null labels and labels past the key count are left as
        // they are.
        for (int i = 0; i < lables.Length; i++)
        {
            if (lables[i] != null && i < entity.LocaleNameKeys.Length)
            {
                lables[i].Text = LocaleResources.GetStringByName(entity.LocaleNameKeys[i]);
            }
        }
    }

    public override void ReInit()
    {
        SetLocales();
        base.ReInit();
    }   


}
