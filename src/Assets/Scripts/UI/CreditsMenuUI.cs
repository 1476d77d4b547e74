/// <summary>
/// Fills the credits menu with a fixed series of labels, using empty labels as spacers, and ends
/// with a Back button that calls HideCurrent. The label, button and hide helpers come from MenuUI.
/// </summary>
public class CreditsMenuUI : MenuUI {

    protected override void Initialize() {
        CreateLabel(string.Empty);
        CreateLabel(
"CREATED BY\r\nThe Artistic Robin Vale\r\nThe Visionary Jordan Lake\r\nThe Grumpy Casey Stone\r\nAnd the amazingly wonderful community that played, gave us tips, feedback and love. <3");
        CreateLabel(string.Empty);
        CreateLabel("Sounds");
        CreateLabel("The awesome Sonniss.com GDC sound packs");
        CreateLabel(string.Empty);
        CreateLabel("Music used");
        CreateLabel(
"Grim League Sam Rivers (music.example)\r\nLicensed under Creative Commons: By Attribution 3.0 License\r\nhttp://creativecommons.org/licenses/by/3.0/");
        CreateLabel("---");
        CreateLabel("Tide Pool Studio");
        CreateButton("Back", HideCurrent);
    }
}
