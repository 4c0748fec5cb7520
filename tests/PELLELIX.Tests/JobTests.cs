using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELLELIX;
using Xunit;

/// <summary>One test per job of the program, each against the supplicant stand-in.</summary>
public class JobTests
{
    [Fact]
    public void MainListShowsTheNetworksAndMarksTheCurrentOneWhenTheConnectedEventComes()
    {
        // The cafe block has no name, so its expected row repeats the ssid in the name column.
        using (Bench b = new Bench(Bench.Home, "network={\n\tssid=\"cafe\"\n}\nnetwork={\n\tssid=\"home\"\n\tname=\"Home\"\n}\n"))
        {
            Assert.Equal(new[] { "0 cafe cafe", "1 Home home" }, b.Rows());

            b.Request("SCAN");
            b.Request("SAVE_CONFIG");
            // Pump gives up after ten seconds, so a missing connected event fails the assert below
            // instead of hanging.
            Bench.Pump(() => b.Rows()[1].StartsWith("1*"));

            // The asterisk after the id marks the current network; only home, the access point in
            // the scan file, gets it.
            Assert.Equal(new[] { "0 cafe cafe", "1* Home home" }, b.Rows());
            Assert.StartsWith("<3>CTRL-EVENT-CONNECTED", Bench.Get<Label>(b.Main, "lblStatus").Text);
        }
    }

    [Fact]
    public void ScanListsTheAccessPointsAndRescanReadsThemAgain()
    {
        using (Bench b = new Bench(Bench.Home + "\n" + Bench.Cafe))
        using (ScanForm scan = new ScanForm(b.Main))
        {
            ListView list = Bench.Get<ListView>(scan, "scanListView");
            scan.Show();
            // Checked right after Show, with no resize, so the initial layout itself must keep the
            // list inside the client area.
            Assert.True(scan.ClientRectangle.Contains(list.Bounds), "the list and its scroll bars lie inside the window");
            // The channel column follows the standard frequency mapping: 2437 MHz gives (2437 −
            // 2407) / 5 = 6, and 5180 gives (5180 − 5000) / 5 = 36.
            Assert.Equal(new[] { "home -52 6 2437 [WPA2-PSK-CCMP][ESS] 00:11:22:33:44:55", "cafe -70 36 5180 [ESS] 66:77:88:99:aa:bb" },
                Bench.Rows(list));

            b.WriteScan(Bench.Cafe);
            // No Pump follows, so rescan must refill the list from the rewritten scan file before
            // the click returns.
            Bench.Click(scan, "rescanButton_Click");

            Assert.Equal(new[] { "cafe -70 36 5180 [ESS] 66:77:88:99:aa:bb" }, Bench.Rows(list));
        }
    }

    [Fact]
    public void AddFromAScanResultSavesTheNetworkAndTheListMarksItOnceConnected()
    {
        using (Bench b = new Bench(Bench.Home + "\n" + Bench.Cafe))
        {
            // Both callbacks exist before the clicks that open their forms, since OnShown's timer
            // keeps ticking while the scan form and then the network form run modally.
            Bench.OnShown<ScanForm>(scan =>
            {
                Bench.Get<ListView>(scan, "scanListView").Items[0].Selected = true;
                Bench.OnShown<NetworkForm>(form =>
                {
                    Bench.Get<TextBox>(form, "pskTextBox").Text = "secret123";
                    Bench.Ok(form);
                });
                Bench.Click(scan, "addButton_Click");
            });
            // Null means no message box appeared, so the save was not refused.
            Assert.Null(Bench.MessageOf(() => Bench.Click(b.Main, "mnuScan_Click")));

            // Home's flags [WPA2-PSK-CCMP] become proto WPA2, key_mgmt WPA-PSK and pairwise CCMP;
            // ssid and psk come back quoted.
            Assert.Equal(new[] { "\"home\"", "WPA2", "WPA-PSK", "CCMP", "\"secret123\"" },
                new[] { "ssid", "proto", "key_mgmt", "pairwise", "psk" }.Select(f => b.Request("GET_NETWORK 0 " + f)));
            Bench.Pump(() => b.Rows().Length == 1 && b.Rows()[0].StartsWith("0*"));
            Assert.Equal(new[] { "0* home home" }, b.Rows());
        }
    }

    [Fact]
    public void AddByHandSendsTheSaveSequenceOfTheChosenMode()
    {
        using (Bench b = new Bench(Bench.Cafe))
        {
            Bench.OnShown<NetworkForm>(form =>
            {
                Bench.Get<TextBox>(form, "ssidTextBox").Text = "corp";
                Bench.Get<TextBox>(form, "nameTextBox").Text = "Work";
                // Enum values are cast straight to SelectedIndex, so the combo items must stay in
                // the enums' order.
                Bench.Get<ComboBox>(form, "authenticationComboBox").SelectedIndex = (int)AuthType.AUTH_WPA2_EAP;
                Bench.Get<ComboBox>(form, "eapMethodComboBox").SelectedIndex = (int)EapType.EAP_PEAPV0_MSCHAPV2;
                Bench.Get<TextBox>(form, "identityTextBox").Text = "bob";
                Bench.Get<TextBox>(form, "passwordTextBox").Text = "pw";
                Bench.Ok(form);
            });
            Assert.Null(Bench.MessageOf(() => Bench.Click(b.Main, "mnuAdd_Click")));

            Assert.Equal(new[] { "0 Work corp" }, b.Rows());
            // PEAPv0 with MSCHAPv2 is split into eap PEAP, phase1 "peapver=0" and phase2
            // "auth=MSCHAPV2".
            Assert.Equal(new[] { "\"corp\"", "WPA2", "WPA-EAP", "CCMP", "PEAP", "\"peapver=0\"", "\"auth=MSCHAPV2\"", "\"bob\"", "\"pw\"" },
                new[] { "ssid", "proto", "key_mgmt", "pairwise", "eap", "phase1", "phase2", "identity", "password" }
                    .Select(f => b.Request("GET_NETWORK 0 " + f)));
        }
    }

    /// <summary>Edit shows the stored profile and OK keeps every value (GET_NETWORK gives back what was set).</summary>
    [Theory]
    [InlineData("ssid=\"cafe\"|key_mgmt=NONE")]
    [InlineData("ssid=\"lab\"|key_mgmt=NONE|wep_key1=\"abcde\"|wep_tx_keyidx=1|auth_alg=SHARED")]
    [InlineData("ssid=\"dyn\"|key_mgmt=IEEE8021X|wep_tx_keyidx=2|auth_alg=OPEN|eap=PEAP|phase1=\"peapver=0\"|phase2=\"auth=MSCHAPV2\"|identity=\"bob\"|password=\"pw\"")]
    [InlineData("ssid=\"home\"|name=\"Home\"|proto=WPA|key_mgmt=WPA-PSK|pairwise=TKIP|psk=\"secret123\"")]
    [InlineData("ssid=\"hex\"|proto=WPA2|key_mgmt=WPA-PSK|pairwise=CCMP|psk=0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdef")]
    [InlineData("ssid=\"fast\"|proto=WPA|key_mgmt=WPA-EAP|pairwise=TKIP|eap=FAST|phase1=\"fast_provisioning=2\"|phase2=\"autheap=GTC\"|identity=\"bob\"|password=\"pw\"|anonymous_identity=\"anon\"|pac_file=\"\\pac\\t.pac\"|pac_file_machine=\"\"")]
    [InlineData("ssid=\"tls\"|proto=WPA2|key_mgmt=WPA-EAP|pairwise=CCMP|eap=TLS|proactive_key_caching=1|identity=\"bob\"|ca_cert=\"cert://Test Root CA\"|client_cert=\"\\c.cer\"|private_key=\"\\k.pfx\"|private_key_passwd=\"kp\"")]
    [InlineData("ssid=\"adhoc\"|mode=1|key_mgmt=NONE")]
    [InlineData("ssid=\"adwep\"|mode=1|key_mgmt=NONE|wep_key0=0123456789|wep_tx_keyidx=0|auth_alg=OPEN")]
    [InlineData("ssid=\"cckm\"|proto=WPA|key_mgmt=CCKM|pairwise=TKIP|eap=LEAP|identity=\"bob\"|password=\"pw\"")]
    public void EditShowsTheProfileAndOkKeepsIt(string fields)
    {
        // Each case is one network block given as '|'-separated entries, written as tab-indented
        // config lines in that order.
        string[] set = fields.Split('|');
        using (Bench b = new Bench(Bench.Cafe, "network={\n\t" + string.Join("\n\t", set) + "\n}\n"))
        {
            b.Main.multiNetworkListBox.Items[0].Selected = true;
            // OK is pressed with nothing changed, so any value the form fails to load or write
            // back shows up below.
            Bench.OnShown<NetworkForm>(Bench.Ok);
            Assert.Null(Bench.MessageOf(() => Bench.Click(b.Main, "mnuEdit_Click")));

            // Only the key before the first '=' is used (phase1="peapver=0" gives phase1). Each
            // key=reply is rebuilt and must equal the original entry, quoting and hex form
            // included.
            Assert.Equal(set, set.Select(f => f.Split('=')[0]).Select(f => f + "=" + b.Request("GET_NETWORK 0 " + f)));
        }
    }

    /// <summary>Saving the current network in another mode disconnects it, resets its fields and it connects again.</summary>
    [Fact]
    public void EditOfTheCurrentNetworkInAnotherModeDisconnectsResetsAndReconnects()
    {
        using (Bench b = new Bench(Bench.Home, "network={\n\tssid=\"home\"\n\tname=\"Home\"\n\tproto=WPA2\n\tkey_mgmt=WPA-PSK\n\tpsk=\"secret123\"\n}\n"))
        {
            b.Request("SCAN");
            b.Request("SAVE_CONFIG");
            Bench.Pump(() => b.Rows()[0].StartsWith("0*"));
            Label status = Bench.Get<Label>(b.Main, "lblStatus");
            // Cleared so the Pump below waits for a status line produced after the edit.
            status.Text = "";
            b.Main.multiNetworkListBox.Items[0].Selected = true;
            Bench.OnShown<NetworkForm>(form =>
            {
                Bench.Get<ComboBox>(form, "authenticationComboBox").SelectedIndex = (int)AuthType.AUTH_NONE;
                Bench.Ok(form);
            });
            Assert.Null(Bench.MessageOf(() => Bench.Click(b.Main, "mnuEdit_Click")));
            Bench.Pump(() => status.Text.Length > 0);

            Assert.StartsWith("<3>CTRL-EVENT-CONNECTED", status.Text);
            // ssid and name survive the mode change, while proto and psk are reset and their
            // requests come back FAIL.
            Assert.Equal(new[] { "\"home\"", "\"Home\"", "NONE", "FAIL", "FAIL" },
                new[] { "ssid", "name", "key_mgmt", "proto", "psk" }.Select(f => b.Request("GET_NETWORK 0 " + f)));
        }
    }

    [Fact]
    public void CertStorePickerGivesTheChosenRootCertificate()
    {
        string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        using (Bench b = new Bench(Bench.Cafe))
        {
            // Mono reads the current user's trusted roots from .mono/certs/Trust under
            // XDG_CONFIG_HOME, so the picker sees only this certificate.
            Directory.CreateDirectory(Path.Combine(b.Dir, ".mono/certs/Trust"));
            File.WriteAllBytes(Path.Combine(b.Dir, ".mono/certs/Trust/root.cer"), Convert.FromBase64String(RootCer));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", b.Dir);
            try
            {
                using (NetworkForm form = new NetworkForm(b.Main, new NetworkProfile(b.Main), false))
                {
                    form.Show();
                    Bench.Get<ComboBox>(form, "authenticationComboBox").SelectedIndex = (int)AuthType.AUTH_WPA2_EAP;
                    Bench.Get<ComboBox>(form, "eapMethodComboBox").SelectedIndex = (int)EapType.EAP_TLS;
                    Bench.Get<RadioButton>(form, "radioBtnStore2").Checked = true;
                    string[] listed = null;
                    // listed is filled inside the callback and checked only after the browse click
                    // returns.
                    Bench.OnShown<CertStore>(store =>
                    {
                        ListBox certs = Bench.Get<ListBox>(store, "lstCerts");
                        listed = certs.Items.Cast<string>().ToArray();
                        certs.SelectedIndex = 0;
                        Bench.Click(store, "mnuOk_Click");
                    });
                    Bench.Click(form, "cacertBrowseButton_Click");

                    Assert.Equal(new[] { "Test Root CA" }, listed);
                    Assert.Equal("cert://Test Root CA", Bench.Get<TextBox>(form, "caCertTextBox").Text);
                }
            }
            finally
            {
                // Restored even on failure, so later tests don't read certificates from a folder
                // that Bench deletes.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            }
        }
    }

    // A self-signed certificate, subject CN "Test Root CA" (DER).
    private const string RootCer = "MIIBhTCCASugAwIBAgIUWMWO36wEX/yN7jPhghLcDJhR7egwCgYIKoZIzj0EAwIwFzEVMBMGA1UEAwwMVGVzdCBSb290IENBMCAXDTI2MTIxMzE3MDYwNloYDzIxMjYxMTE5MTcwNjA2WjAXMRUwEwYDVQQDDAxUZXN0IFJvb3QgQ0EwWTATBgcqhkjOPQIBBggqhkjOPQMBBwNCAARkBD0a5gicT10HmzF7aTWSapQg6T83hTUXCFblOwAHGZXmoM/yjAPzSchADFELFXhHk5xZeAJ/DJgj6wYDnJD5o1MwUTAdBgNVHQ4EFgQUvi8NB55X4NBV0bT0S+MAYS9EoOgwHwYDVR0jBBgwFoAUvi8NB55X4NBV0bT0S+MAYS9EoOgwDwYDVR0TAQH/BAUwAwEB/zAKBggqhkjOPQQDAgNIADBFAiAfZiMjEDjHGZbS9dDVoGa9Pj5CuJfaV02atGySI4HRFwIhAMz/+gOYwz0fqYOjmoaeiNukCwSdcDCRVKpAsCFQOyhk";
}
