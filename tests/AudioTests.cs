using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Logic;
using Xunit;

/// <summary>
/// Music and sound through the engine stand-in's AudioSource (it keeps its clip, volume, mute and
/// isPlaying): the hall's music, the volume setting, the battle's music and a survivor's sounds.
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
        Assert.True(Client.RunUntil(() => playing.volume == AudioManager.MusicVolume), "the crossfade ends at the music volume");

        EventSystem.SimulateClick(Client.Find("rootLayer/PanelHall/UnChange/gridGo/btnGroup/btnSetting"));
        Assert.True(Until(() => Client.Find("popLayer/PanelSetting/bg/Volumn/Slider") != null));
        Client.Find("popLayer/PanelSetting/bg/Volumn/Slider").GetComponent<Slider>().value = 0.25f;
        Assert.Equal(0.25f, playing.volume);
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("Volumn"));
        Client.Find("popLayer/PanelSetting/bg/Volumn/Slider").GetComponent<Slider>().value = 0.8f;
    }

    // An offline battle as a survivor plays the battle's music; a killer's hit plays the survivor's
    // hit and hurt sounds of its ConfigRoleSoundFx row (Boy) on its own 3D sources, which end with
    // their clips. At the death the result screen stops the music, mutes the battle's sounds and
    // plays its defeat one-shot.
    [Fact]
    public void TheBattlePlaysItsMusicAndRoleSoundsAndTheResultMutesThem()
    {
        Driver.singleton.StartGame("1001", 2001, "Classic_1");
        try
        {
            Assert.True(Client.RunUntil(() => Driver.singleton.mViewGame?.MyViewActor?.Body != null));
            Assert.True(Client.RunUntil(() => Music.Any(s => s.isPlaying && s.clip.name == "aud_battleBGM")));
            ViewGame game = Driver.singleton.mViewGame;
            Transform me = game.MyViewActor.ExtraTran;
            game.Dbg_AddPlayer("killer", 2, 2L, 1002);
            Assert.True(Client.RunUntil(() => game.Game.Killers.Count > 0));
            var survivor = (Survivor)game.MyViewActor.MapObj.Actor.Survivor;
            survivor.OnDamage(game.Game.Killers[0]);
            Func<string, AudioSource> playing = name => me.Find(name)?.GetComponents<AudioSource>().FirstOrDefault(s => s.isPlaying);
            Assert.True(Client.RunUntil(() => playing("SoundHurt") != null));
            Assert.Contains(playing("SoundFx").clip.name, new[] { "aud_behit1", "aud_behit2" });
            Assert.Equal("aud_hurt1", playing("SoundHurt").clip.name);
            Assert.Equal(1, playing("SoundHurt").spatialBlend);
            Client.Frames(300);
            Assert.Null(playing("SoundFx"));
            int sources = me.Find("SoundHurt").GetComponents<AudioSource>().Length;
            Client.Frames(150);
            Assert.Equal(sources, me.Find("SoundHurt").GetComponents<AudioSource>().Length);
            AudioSource hurt = me.Find("SoundHurt").GetComponent<AudioSource>();

            SoundManager.Instance.PlayFxSoundAtPos(me.position, "Battle/Common/aud_ballonBreak");
            survivor.SetDie();
            Assert.True(Client.RunUntil(() => UIManager.IsOpen<PanelBalance>()));
            Assert.True(hurt.mute);
            Assert.True(GameObject.Find("/PosSound0").GetComponent<AudioSource>().mute, "a positional sound is muted too");
            Assert.False(AudioManager.IsBGMPlaying());
            Assert.True(Client.RunUntil(() => GameObject.Find("/AudioManager").GetComponents<AudioSource>().Any(s => !s.loop && s.isPlaying)), "the defeat one-shot plays");
        }
        finally
        {
            Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
            Client.RunUntil(() => Client.Find("rootLayer/PanelHall/UnChange/simulateLogin/btnLogin") != null);
        }
    }
}
