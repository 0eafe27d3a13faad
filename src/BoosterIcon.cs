/*
 * Serializable pair linking a booster kind to its icon sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class BoosterIcon
{
    public Sprite Icon;
    public BoosterKind BoosterKind;
}
