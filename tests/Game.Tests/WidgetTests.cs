/*
 * Checks small components built directly on new objects, without a level, by stepping host time:
 * the cyclic timer, the start's camera and the shaking camera.
 */
using UnityEngine;
using Xunit;

/// <summary>Small widgets: the cyclic timer, the camera set-up and the camera shake.</summary>
public class WidgetTests : GameTest
{
    [Fact]
    public void MainTimerFillsItsSpriteThenSendsItsMessageOncePerCycle()
    {
        AnimationEffects effects = new GameObject("AnimationEffects").AddComponent<AnimationEffects>();
        effects.clips = new[] { new AnimationClip { name = "Highlight", length = 0.5f, wrapMode = WrapMode.Once } };
        Recorder receiver = new GameObject("Receiver").AddComponent<Recorder>();
        GameObject go = new GameObject("Timer");
        tk2dSprite sprite = go.AddComponent<tk2dSprite>();
        go.AddComponent<AudioSource>().clip = new AudioClip();
        MainTimer timer = go.AddComponent<MainTimer>();
        // With a 2 s cycle the sprite is about half full at 1 s, and the message goes out once,
        // just after 2 s.
        timer.TimeLength = 2;
        timer.MessageReceiver = receiver.gameObject;
        timer.Message = "OnTimer";

        Run(1f);
        Assert.InRange(sprite.ProgressValue, 0.45f, 0.55f);
        Assert.Empty(receiver.Got);
        Run(1.1f);
        Assert.Single(receiver.Got);
        Assert.Equal(1f, sprite.ProgressValue);
        // The full sprite plays its sound as the message goes out.
        Assert.True(go.audio.isPlaying);
        // The highlight holds the timer: the next cycle starts after it, so it ends after 4.5 s.
        Run(2.2f);
        Assert.Single(receiver.Got);
        Run(0.5f);
        Assert.Equal(2, receiver.Got.Count);
        Assert.Empty(UnityEngine.Hosting.Host.Errors);
    }

    [Fact]
    public void TheStartsCameraIsOrthographicBehindTheSceneWithHalfItsResolutionAsSize()
    {
        Camera camera = Scenes.Camera().GetComponent<Camera>();

        Assert.True(camera.orthographic);
        // The size 400 is half the resolution, and the camera sits 100 behind the scene at z -100.
        Assert.Equal(400f, camera.orthographicSize);
        Assert.Equal(new Vector3(0, 0, -100), camera.transform.position);
        Assert.Equal(Color.black, camera.backgroundColor);
    }

    [Fact]
    public void CrazyCameraJumpsAboutWhileToldToShakeThenSnapsBackKeepingItsDepth()
    {
        GameObject camera = Scenes.Camera();
        CrazyCamera crazy = camera.AddComponent<CrazyCamera>();
        crazy.shake = true;

        bool moved = false;
        for (int i = 0; i < 20; i++)
        {
            UnityEngine.Hosting.Host.Step();
            Vector3 p = camera.transform.position;
            // Each shaken frame stays within -10 to 9 on x and y and keeps depth -100, and moved
            // records whether any frame was off centre.
            Assert.InRange(p.x, -10f, 9f);
            Assert.InRange(p.y, -10f, 9f);
            Assert.Equal(-100f, p.z);
            moved |= p.x != 0 || p.y != 0;
        }
        Assert.True(moved);

        // Once shaking stops, one step returns the camera to its start.
        crazy.shake = false;
        UnityEngine.Hosting.Host.Step();
        Assert.Equal(new Vector3(0, 0, -100), camera.transform.position);
    }
}
