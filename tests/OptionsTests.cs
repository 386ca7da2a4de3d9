using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    // J3: the options page of the canvas menu, options.ini, and a restart that reads it back.
    public class OptionsTests
    {
        const string Options = "Canvas/OptionsAndSaveBackground/Options/";

        [Fact]
        public void J3_ChangedSettingAndKeyBindingAreSavedAndReadBackAfterARestart()
        {
            string data = NewDataDir("optionstests-");
            // Turn VSync off, bind "up Key" (the 14th binding button) to the up arrow, press the camera speed's slider
            // and the master volume's in their middles, then Ok.
            Host.Program.Start("CanvasMainMenu", data, new[] { "wait 5", "click Canvas/MainButtons/OptionsButton", "wait 5",
                "click " + Options + "Graphics/Toggles/VSync", "wait 2",
                "click " + Options + "TabButtons/ControlsTab", "wait 2",
                "click " + Options + "Controls/KeybindContainer/Content/KeybindButton14", "wait 2",
                "press UpArrow", "wait 3",
                "click " + Options + "Controls/CameraSpeed/Slider", "wait 2",
                "click " + Options + "TabButtons/SoundTab", "wait 2",
                "click " + Options + "Sound/Sliders/MasterVolume/Slider", "wait 2",
                "click " + Options + "OkButton", "wait 3" }, 2000);
            string ini = File.ReadAllText(Path.Combine(data, "options.ini"));
            Assert.Contains("volume=0.5\r\n", ini);
            Assert.Contains("unitvolume=1\r\n", ini);
            Assert.Equal(0.5f, AudioListener.volume);
            Assert.Equal(global::Options.instance.maxCameraSpeed / 2, global::Options.instance.cameraSpeed, 3);
            Assert.Contains("vsync=False\r\n", ini);
            Assert.Contains("upKey=" + (int)KeyCode.UpArrow + "\r\n", ini);
            Assert.Contains("downKey=" + (int)KeyCode.S + "\r\n", ini);
            Assert.Equal(0, QualitySettings.vSyncCount);

            // Restart: the menu reads the file back, applies it and shows it on the options page.
            QualitySettings.vSyncCount = 1;
            Host.Program.Start("CanvasMainMenu", data, new[] { "wait 5", "click Canvas/MainButtons/OptionsButton", "wait 5",
                "click " + Options + "TabButtons/ControlsTab", "wait 2" }, 2000);
            Assert.False(global::Options.instance.vsync);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.False(Menu("OptionsAndSaveBackground/Options/Graphics/Toggles/VSync").GetComponent<Toggle>().isOn);
            Assert.Equal((int)KeyCode.UpArrow, global::Options.instance.upKey);
            Assert.Equal("UpArrow", Menu("OptionsAndSaveBackground/Options/Controls/KeybindContainer/Content/KeybindButton14/Key").GetComponent<TextMeshProUGUI>().text);

            // And in the level the game's controls (Controls.up pans the camera) take the new key, no longer W.
            Host.Program.Start("map01", data, new[] { "wait 5", "down W", "wait 2" }, 2000);
            Assert.False(Controls.up);
            Host.Program.Start("map01", data, new[] { "wait 5", "down UpArrow", "wait 2" }, 2000);
            Assert.True(Controls.up);
            Assert.False(global::Options.instance.vsync);
            Input.LoadScript(new[] { "up UpArrow", "wait 2" }); // leave the keys at rest for the next test
            EngineLoop.Run(10, () => Input.ScriptFinished);
            Assert.False(Controls.up);
        }

        [Fact]
        public void J3_OptionNamesAreReadInAnyCulture()
        {
            // Option names are matched in upper case: in a Turkish culture "i" upper-cases to a dotted I.
            string data = NewDataDir("optionstests-");
            File.WriteAllText(Path.Combine(data, "options.ini"), "antialiasing=False\r\ninventoryKey=" + (int)KeyCode.J + "\r\n");
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
                Host.Program.Start("CanvasMainMenu", data, new[] { "wait 3" }, 2000);
            }
            finally { CultureInfo.CurrentCulture = culture; }
            Assert.False(global::Options.instance.antialiasing);
            Assert.Equal((int)KeyCode.J, global::Options.instance.inventoryKey);
        }
    }
}
