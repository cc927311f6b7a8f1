/*
 * Starts a scene transition by creating a configured Fader object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public static class Initiate
{
    public static void Fade(String scene, Color col, float damp)
    {
        GameObject init = new GameObject();
        init.name = "Fader";
        // Scene, color and damping are all set before start, which is assigned last.
        init.AddComponent<Fader>();
        Fader fader = init.GetComponent<Fader>();
        fader.fadeDamp = damp;
        fader.fadeScene = scene;
        fader.fadeColor = col;
        fader.start = true;
    }
}
