/*
 * Type extension that returns true when a type equals or derives from a given base type.
 */
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTweenAnimationExtensions
	{

        public static bool IsSameOrSubclassOf(this Type t, Type tBase)
        {
            return t.IsSubclassOf(tBase) || t == tBase;
        }
    }
}
