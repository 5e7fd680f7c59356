using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Music and sound through the engine stand-in's AudioSource (it keeps its clip, volume, mute and
/// isPlaying): the hall's music, the volume setting.
/// </summary>
public class AudioTests : ServerTests
{
    static AudioSource[] Music => GameObject.Find("/AudioManager").GetComponents<AudioSource>().Where(s => s.loop && s.clip != null).ToArray();

    // The hall plays its music once the role enters (aud_bghall2, the login screen's aud_bghall
    // fades out); the settings' volume reaches the music.
    [Fact]
    public void TheHallPlaysItsMusicAtTheSetVolume()
    {
        CreateRoleAndEnter("u_music", "Listener");
        Client.Frames(60);
        AudioSource playing = Music.Single(s => s.isPlaying);
        Assert.Equal("aud_bghall2", playing.clip.name);
        Assert.True(AudioManager.IsBGMPlaying());

        EventSystem.SimulateClick(Client.Find("rootLayer/PanelHall/UnChange/gridGo/btnGroup/btnSetting"));
        Assert.True(Until(() => Client.Find("popLayer/PanelSetting/bg/Volumn/Slider") != null));
        Client.Find("popLayer/PanelSetting/bg/Volumn/Slider").GetComponent<Slider>().value = 0.25f;
        Assert.Equal(0.25f, playing.volume);
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("Volumn"));
        Client.Find("popLayer/PanelSetting/bg/Volumn/Slider").GetComponent<Slider>().value = 0.8f;
    }
}
