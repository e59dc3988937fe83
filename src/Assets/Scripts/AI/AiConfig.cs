/*
 * Per-player AI settings that InitAiPlayer looks up from the map config by playerID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TrueSync;

[Serializable]
public class AiConfig {
    public int playerID;
    public string playerName;
    public List<int> deckCardIds;
    [Tooltip("A list of actions the AI will execute in reaction to the player's actions.")]
    public List<AiAction> firstActions;
    [Tooltip("Set AI Difficulty")]
    public AiActionsController.AIDifficulty difficulty;
    [Tooltip("If set, the AI will issue commands independently every x seconds.")]
    public FP actionsPerSecond = 0;
    [Tooltip("If set, the AI will execute n actions for each command the player gives.")]
    public FP aiActionsPerPlayerAction = 1;
}
