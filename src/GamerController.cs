/*
 * Holds the single static Gamer and calls GameOver on its script whenever StageController raises
 * OnStageEnded. The handler is attached in Start and detached in OnDestroy.
 */
using UnityEngine;
public class GamerController : MonoBehaviour {
    #region public fields

    public static readonly Gamer gamer = new Gamer();
    #endregion

    #region static properties

    public static bool ReadyToJump
    {
        get
        {
            // False when the gamer or its script is null; otherwise the result of EnsureState for
            // JumpState.PREPARE.
            return gamer != null && gamer.GamerScript != null ? gamer.GamerScript.EnsureState(GamerScript.JumpState.PREPARE) : false;
        }
    }
    #endregion

    #region public methods

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        StageController.OnStageEnded += OnStageEnded;
    }

    private void OnDestroy()
    {
        StageController.OnStageEnded -= OnStageEnded;
    }
    #endregion

    #region event handlers

    private void OnStageEnded(StageResult result)
    {
        gamer.GamerScript.GameOver();
    }
    #endregion
}
