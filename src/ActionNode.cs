/*
 * Stores per-node settings for a worker action (slots, reward template, hand prop, spawn point,
 * animation name) and plays one clip picked at random from its audio list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActionNode : MonoBehaviour {
    public InteractWorkerSlot[] workerSlots;
    public WorkerAnimation workerAnimation;

    [SerializeField] public LevelUpRewardItem ItemTemplate;
    public double bubbleCount;

    [SerializeField] public Sprite HandProp;
    [SerializeField] Transform spawnPoint;
    [SerializeField] public List<AudioClip> audioClips = new List<AudioClip>();

    /// <summary>
    /// Without an assigned spawn point, the node's own transform is used.
    /// </summary>
    public Transform SpawnPoint { get { return spawnPoint != null ? spawnPoint : transform; } }

    public string actionAnimation = ActionAnimation.Hit.ToString();
    public void PlayActionAudio() {
        if (audioClips != null && audioClips.Count > 0) {
            // The integer form of Random.Range excludes its upper bound, so any index from 0 to
            // Count-1 can be picked.
            Managers.Audio.PlayClip(audioClips[UnityEngine.Random.Range(0, audioClips.Count)]);
        }
    }

    public enum WorkerAnimation {
        Hit
    }

    enum ActionAnimation {
        Hit,
        Fishing,
        Smash,
        Shovel
    }
}
