/*
 * Lists the avatar slots, with UNSUPPORTED sharing NUM's value.
 */
using UnityEngine;


public enum AvatarSlot
{
    FACE = 0,
    SHIRT,
    VEST,
    LEGS,
    FEET,
    HANDS,
    HAT,
    GLASSES,
    GUN,
    SCOPE,
    NECK,
    BOW,
    NUM,
    UNSUPPORTED = NUM,
}
