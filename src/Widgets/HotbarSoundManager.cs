/*
 * Plays held-item sounds for both hands. It plays a one-shot unequip sound for the item leaving a
 * hand, a one-shot equip sound for the item arriving, and a looping idle sound that fades in and
 * out. Update must be called repeatedly: it compares each hand's current stack with the one from
 * the previous call and acts only on changes. Looping sounds are kept per hand, keyed by idle
 * location, so one idle location never loops twice in the same hand.
 */
using System;
using System.Collections.Generic;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace HudUI.Widgets;

public class HotbarSoundManager : IDisposable
{
    private readonly ICoreClientAPI _capi;
    private ItemStack? _prevLeftStack;
    private ItemStack? _prevRightStack;

    /// <summary>
    /// These dictionaries own the loaded loop objects. Entries leave either when their fade-out
    /// starts or when Dispose stops and frees them.
    /// </summary>
    private readonly Dictionary<AssetLocation, ILoadedSound> _leftIdleSounds = new();
    private readonly Dictionary<AssetLocation, ILoadedSound> _rightIdleSounds = new();

    public HotbarSoundManager(ICoreClientAPI capi)
    {
        _capi = capi;
    }

    public void Dispose()
    {
        foreach (var snd in _leftIdleSounds.Values)
        {
            snd.Stop();
            snd.Dispose();
        }
        _leftIdleSounds.Clear();

        foreach (var snd in _rightIdleSounds.Values)
        {
            snd.Stop();
            snd.Dispose();
        }
        _rightIdleSounds.Clear();
    }

    public void Update()
    {
        var player = _capi.World.Player.Entity;

        var leftStack = player.LeftHandItemSlot.Itemstack;
        var rightStack = player.RightHandItemSlot.Itemstack;

        UpdateHand(_prevLeftStack, leftStack, _leftIdleSounds);
        // The previous stack is stored right after each hand is handled, so the next Update
        // compares against this frame's value.
        _prevLeftStack = leftStack;

        UpdateHand(_prevRightStack, rightStack, _rightIdleSounds);
        _prevRightStack = rightStack;
    }

    private void UpdateHand(
        ItemStack? prev,
        ItemStack? now,
        Dictionary<AssetLocation, ILoadedSound> idleSounds)
    {
        // Same item (by attributes grouping)?
        if (now is not null && prev is not null && now.Equals(
            _capi.World, prev, GlobalConstants.IgnoredStackAttributes))
            return;

        var prevSounds = prev?.Collectible?.HeldSounds;
        var nowSounds = now?.Collectible?.HeldSounds;

        // Old sounds
        if (prevSounds is not null)
        {
            if (prevSounds.Unequip.Location is not null)
                PlayOneShot(prevSounds.Unequip);

            // The old loop keeps playing if the new item uses the same idle location. In that case
            // it continues without a restart, and the ContainsKey check below stops a duplicate.
            if (prevSounds.Idle.Location is not null
                && prevSounds.Idle.Location != nowSounds?.Idle.Location
                && idleSounds.TryGetValue(prevSounds.Idle.Location, out var idleToFadeOut))
            {
                // The entry is removed at once, so switching back during the fade starts a new loop.
                // The fade-out callback stops and disposes the sound.
                idleSounds.Remove(prevSounds.Idle.Location);
                idleToFadeOut.FadeOut(1f, s =>
                {
                    s.Stop();
                    s.Dispose();
                });
            }
        }

        // New sounds
        if (nowSounds is null) return;

        if (nowSounds.Equip.Location is not null)
            PlayOneShot(nowSounds.Equip);

        if (nowSounds.Idle.Location is not null
            && !idleSounds.ContainsKey(nowSounds.Idle.Location))
        {
            // The location is cloned, then ".ogg" is appended and "sounds/" prefixed only if
            // absent, so the dictionary key keeps its original form. Pitch is randomized between
            // 0.9 and 1.1.
            var sound = _capi.World.LoadSound(new SoundParams
            {
                Location = nowSounds.Idle.Location.Clone()
                    .WithPathAppendixOnce(".ogg")
                    .WithPathPrefixOnce("sounds/"),
                Pitch = 0.9f + (float)_capi.World.Rand.NextDouble() * 0.2f,
                RelativePosition = true,
                ShouldLoop = true,
                SoundType = EnumSoundType.Sound,
                Volume = 1f,
            });
            idleSounds[nowSounds.Idle.Location] = sound;
            sound.Start();
            // The empty callback means nothing extra happens when the fade-in ends.
            sound.FadeIn(1f, _ => { });
        }
    }

    private void PlayOneShot(SoundAttributes sound)
    {
        _capi.World.PlaySound(sound);
    }
}
