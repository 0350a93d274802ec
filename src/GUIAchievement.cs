/*
 * Fills one achievement row in the achievements window. Awake finds any unassigned label or sprite
 * by child name. SetupScript shows the name, the description and either progress text or a
 * completed label and cup, taking strings from the handler registered for the achievement's type.
 * Select and Deselect swap the two background sprites.
 */
using System;
using System.Collections.Generic;
using static GameEntities;
using UnityEngine;

public class GUIAchievement : CachedBehaviour
{
    public static string PATH_TO_PREFAB = "Prefabs/Windows/MainAchievementsWindow/GUIAchievement";

    #region Prefab members
    public UIPanel panel;
    public UILabel progressLabel;
    public UILabel completedLabel;
    public UILabel nameLabel;
    public UILabel descriptionLabel;
    public UISprite cupSprite;
    public UISprite backgroundActive;
    public UISprite backgroundInactive;
    #endregion

    public Vector3 dummyPosition;

    void Awake()
    {
        // Each missing reference is looked up by child name; a child that is not found leaves the
        // field null.
        if (panel == null)
        {
            panel = GetComponent<UIPanel>();
        }

        if (progressLabel == null)
        {
            progressLabel = FindChildComponent<UILabel>("progressLabel");
        }

        if (completedLabel == null)
        {
            completedLabel = FindChildComponent<UILabel>("completedLabel");
        }

        if (descriptionLabel == null)
        {
            descriptionLabel = FindChildComponent<UILabel>("descriptionLabel");
        }

        if (nameLabel == null)
        {
            nameLabel = FindChildComponent<UILabel>("nameLabel");
        }

        // backgroundActive comes from the child named background and backgroundInactive from
        // backgroundSelected; Select shows the former.
        if (backgroundActive == null)
        {
            backgroundActive = FindChildComponent<UISprite>("background");
        }

        if (backgroundInactive == null)
        {
            backgroundInactive = FindChildComponent<UISprite>("backgroundSelected");
        }

        if (cupSprite == null)
        {
            cupSprite = FindChildComponent<UISprite>("achievementCup");
        }
    }

    public void SetupScript(AchievementEntity ach)
    {
        // A null achievement, or a type with no handler, hides the row instead of filling it.
        if (ach != null)
        {
            // Reactivates a row hidden by an earlier call.
            gameObject.SetActive(true);

            AchievementHandler handler = AchievementController.GetHandlerByType(ach.AchType);
            if (handler == null)
            {
                gameObject.SetActive(false);
                return;
            }

            nameLabel.text = handler.GetNameString(ach);
            descriptionLabel.text = handler.GetDescriptionString(ach);

            // Incomplete: no cup, progress text shown. Completed: the localized completed label,
            // plus the cup only when a sprite name is set.
            if (!GamerController.gamer.GamerAchievements.IsAchievementCompleted(ach.Id))
            {
                cupSprite.gameObject.SetActive(false);

                completedLabel.gameObject.SetActive(false);
                progressLabel.gameObject.SetActive(true);
                progressLabel.text = handler.GetProgressString(ach);
            }
            else
            {
                if (!string.IsNullOrEmpty(ach.SpriteName))
                {
                    cupSprite.gameObject.SetActive(true);
                    cupSprite.spriteName = ach.SpriteName;
                }
                else
                {
                    cupSprite.gameObject.SetActive(false);
                }

                progressLabel.gameObject.SetActive(false);
                completedLabel.gameObject.SetActive(true);
                completedLabel.text = LocaleResources.GetStringByName("main_achievements_window_progress_completed_label_string");
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void Select()
    {
        backgroundActive.gameObject.SetActive(true);
        backgroundInactive.gameObject.SetActive(false);
    }

    public void Deselect()
    {
        backgroundActive.gameObject.SetActive(false);
        backgroundInactive.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds a map with every ECustomizeType preset to null, then fills slots from the ids:
    /// unknown ids are skipped, and when two ids share a type the later one wins.
    /// </summary>
    private Dictionary<ECustomizeType, CustomizeEntity> GetPrizeCustomizes(long[] ids)
    {
        Dictionary<ECustomizeType, CustomizeEntity> customizes = new Dictionary<ECustomizeType, CustomizeEntity>();
        foreach (ECustomizeType type in Enum.GetValues(typeof(ECustomizeType)))
        {
            customizes.Add(type, null);
        }

        foreach (long id in ids)
        {
            CustomizeEntity customize = GameDictionaries.GetCustomizeById(id);
            if (customize != null && customizes.ContainsKey(customize.Type))
            {
                customizes[customize.Type] = customize;
            }
        }

        return customizes;
    }
}
