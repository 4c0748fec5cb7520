/*
 * Drives the Wi-Fi manager's jobs through its own forms and classes with xUnit and checks the
 * rules they depend on. Each test builds a Bench from canned scan rows or a network block and then
 * works on its main form. Private fields and handlers are reached through Bench.Get, Bench.Click
 * and Bench.Call. Dialogs are answered from handlers registered with Bench.OnShown before the
 * click that opens them. The theories pair each input with the exact text or message it must
 * produce.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELLELIX;
using Xunit;

/// <summary>The rules the jobs rest on: scan rows, reading a profile back, the form's validation.</summary>
public class RuleTests
{
    [Fact]
    public void ScanChannelFollowsTheFrequencyBand()
    {
        // The expected channels match (MHz − 2407)/5 for 2412→1 and 2472→13, 14 for 2484, (MHz −
        // 4000)/5 for 4920→184 and 4980→196, and (MHz − 5000)/5 for 5035→7, 5180→36 and 5825→165.
        // 2400 and 5900 lie outside those bands and must show 0.
        int[] mhz = { 2412, 2472, 2484, 4920, 4980, 5035, 5180, 5825, 2400, 5900 };
        // Each row follows the tab-separated wpa_supplicant scan result layout: BSSID, frequency,
        // signal level, flags and SSID, with the SSID built from the frequency.
        using (Bench b = new Bench(string.Join("\n", mhz.Select(f => "00:00:00:00:00:01\t" + f + "\t-60\t[ESS]\tap" + f))))
        using (ScanForm scan = new ScanForm(b.Main))
        {
            // SubItems[2] is the channel column, and the rows are expected in input order.
            Assert.Equal(new[] { "1", "13", "14", "184", "196", "7", "36", "165", "0", "0" },
                Bench.Get<ListView>(scan, "scanListView").Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
        }
    }

    [Fact]
    public void AddFromAScanResultTakesModeAndCipherFromItsFlags()
    {
        // Ten flag sets, one per row. The index i is appended as a single BSSID digit, so the list
        // must stay under eleven entries.
        string[] flags = { "[WPA2-PSK-CCMP][ESS]", "[WPA-PSK-TKIP][WPA2-PSK-CCMP][ESS]", "[WPA2-EAP-CCMP][ESS]", "[WPA-EAP-TKIP][ESS]",
                           "[WEP][ESS]", "[IEEE8021X][ESS]", "[CCKM-TKIP][ESS]", "[IBSS]", "[WEP][IBSS]", "[ESS]" };
        using (Bench b = new Bench(string.Join("\n", flags.Select((f, i) => "00:00:00:00:00:0" + i + "\t2412\t-60\t" + f + "\tap" + i))))
        {
            string[] taken = new string[flags.Length];
            // Each Add closes the Scan window, so every row is added within the one dialog.
            Bench.OnShown<ScanForm>(scan =>
            {
                ListView list = Bench.Get<ListView>(scan, "scanListView");
                for (int i = 0; i < flags.Length; i++)
                {
                    // Copying i gives each handler the slot of its own iteration to write into.
                    int row = i;
                    // Add works on the selected row, so the row is selected first.
                    list.Items[row].Selected = true;
                    // The NetworkForm handler has to be registered before Add is clicked, because
                    // Add opens that form and the click returns only after it closes.
                    Bench.OnShown<NetworkForm>(form =>
                    {
                        NetworkProfile prof = Bench.Get<NetworkProfile>(form, "prof");
                        // The recorded text is SSID, auth mode and cipher as an int, in the same
                        // layout as the expected strings.
                        taken[row] = prof.ssid + " " + prof.auth + " " + (int)prof.encr;
                        // Cancelling returns to the Scan window without keeping the profile, so
                        // the next row can be added.
                        Bench.Click(form, "cancelButton_Click");
                    });
                    Bench.Click(scan, "addButton_Click");
                }
            });
            Bench.Click(b.Main, "mnuScan_Click");

            // A row with both WPA and WPA2 PSK flags is expected to come out as WPA with cipher 0.
            // IBSS rows map to the ad-hoc modes, and a row with only [ESS] maps to AUTH_NONE.
            Assert.Equal(new[] { "ap0 AUTH_WPA2_PSK 1", "ap1 AUTH_WPA_PSK 0", "ap2 AUTH_WPA2_EAP 1",
                                 "ap3 AUTH_WPA_EAP 0", "ap4 AUTH_WEP 0", "ap5 AUTH_IEEE8021X 0",
                                 "ap6 AUTH_CCKM 0", "ap7 AUTH_IBSS 0", "ap8 AUTH_IBSS_WEP 0", "ap9 AUTH_NONE 0" },
                taken);
        }
    }

    [Theory]
    [InlineData("key_mgmt=NONE", "AUTH_NONE 0 EAP_FAST_GTC 0 -")]
    [InlineData("key_mgmt=NONE|wep_key2=\"abcdefghijklm\"|wep_tx_keyidx=2|auth_alg=SHARED", "AUTH_WEP 1 EAP_FAST_GTC 2 -")]
    [InlineData("mode=1|key_mgmt=NONE|pairwise=WEP40 WEP104", "AUTH_IBSS_WEP 0 EAP_FAST_GTC 0 -")]
    [InlineData("key_mgmt=IEEE8021X|wep_tx_keyidx=3|eap=PEAP|phase1=\"peapver=1\"|phase2=\"auth=MSCHAPV2\"", "AUTH_IEEE8021X 0 EAP_PEAPV1_MSCHAPV2 3 -")]
    [InlineData("proto=RSN|key_mgmt=WPA-PSK|pairwise=CCMP TKIP|psk=\"secret123\"", "AUTH_WPA2_PSK 2 EAP_FAST_GTC 0 secret123")]
    [InlineData("proto=WPA|key_mgmt=WPA-PSK|pairwise=TKIP|psk=0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdef", "AUTH_WPA_PSK 0 EAP_FAST_GTC 0 0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdef")]
    [InlineData("proto=WPA RSN|key_mgmt=WPA-EAP|pairwise=CCMP|eap=TTLS|phase2=\"autheap=MD5\"", "AUTH_WPA2_EAP 1 EAP_TTLS_MD5 0 -")]
    [InlineData("proto=WPA|key_mgmt=WPA-EAP|pairwise=TKIP|eap=FAST|phase1=\"fast_provisioning=3\"|phase2=\"autheap=MSCHAPV2\"", "AUTH_WPA_EAP 0 EAP_FAST_MSCHAPV2 0 -")]
    [InlineData("proto=WPA|key_mgmt=WPA-EAP|pairwise=TKIP|eap=FAST|phase1=\"fast_provisioning=1\"|phase2=\"auth=MSCHAPV2\"", "AUTH_WPA_EAP 0 EAP_FAST_MSCHAPV2 0 -")]
    [InlineData("proto=WPA2|key_mgmt=CCKM|pairwise=CCMP|eap=PEAP|phase2=\"auth=GTC\"", "AUTH_CCKM 1 EAP_PEAPV1_GTC 0 -")]
    [InlineData("proto=WPA2|key_mgmt=WPA-EAP|eap=TLS", "AUTH_WPA2_EAP 0 EAP_TLS 0 -")]
    public void ParamsFromConfigReadsTheModeBack(string fields, string expected)
    {
        // The '|' separators in each case become tab-indented lines of a single network={} block.
        // For example, "key_mgmt=NONE|wep_key2=..." becomes two lines inside the block.
        using (Bench b = new Bench(Bench.Cafe, "network={\n\t" + fields.Replace("|", "\n\t") + "\n}\n"))
        {
            NetworkProfile prof = new NetworkProfile(b.Main);
            // Index 0 reads the first and only network block back into the profile's fields.
            prof.paramsFromConfig(0);

            // Expected layout: auth, cipher as an int, EAP method, WEP key index, then the PSK or
            // "-" when none was read. A quoted PSK is read without its quotes, and an unquoted
            // 64-digit hex PSK is kept as written.
            Assert.Equal(expected, prof.auth + " " + (int)prof.encr + " " + prof.eap + " " + prof.wep_tx_keyidx + " " + (prof.psk ?? "-"));
        }
    }

    [Fact]
    public void MonitorIsAttachedUntilItDetaches()
    {
        using (Bench b = new Bench(Bench.Cafe))
        {
            // The monitor link is a private field of the main form's comm object, and the Bench
            // leaves it attached.
            wpa_ctrl monitor = Bench.Get<wpa_ctrl>(b.Main.comm, "monitor");
            Assert.True(monitor.is_attached());
            // detach must both report success and clear the attached state that is_attached then
            // reports.
            Assert.True(monitor.detach());

            Assert.False(monitor.is_attached());
        }
    }

    /// <summary>An open that finds no service keeps no handle, so a later close cannot close a queue
    /// that another link has been given the same handle for.</summary>
    [Fact]
    public void CloseAfterAnOpenThatFoundNoServiceLeavesOtherLinksOpen()
    {
        using (Bench b = new Bench(Bench.Cafe))
        {
            // probe finds a handle number, lost has an open that fails, and other is reopened
            // until it holds that number.
            wpa_ctrl probe = new wpa_ctrl(), lost = new wpa_ctrl(), other = new wpa_ctrl();
            Assert.True(probe.open("wlan0"));
            // handle is the number the next open is expected to be handed. The failing open of
            // lost must not keep it.
            IntPtr handle = Bench.Get<IntPtr>(probe, "recv_h") + 4; // the stand-in numbers handles in turn
            probe.close();
            // "wlan1" is expected to have no service, so this open fails.
            Assert.False(lost.open("wlan1"));
            // A closed handle's number is given again once the others have been used.
            for (int i = 0; i < 1024 && other.open("wlan0"); i++)
            {
                // The loop stops when other holds the number lost would have had, or after 1024
                // tries, or as soon as an open fails.
                if (Bench.Get<IntPtr>(other, "send_h") == handle || Bench.Get<IntPtr>(other, "recv_h") == handle) break;
                other.close();
            }
            // If lost had kept the number, this close would shut the link that other now owns.
            lost.close();
            string reply = "";

            // The request only succeeds if other's link survived lost.close().
            Assert.True(other.request("INTERFACES", ref reply));
            Assert.Equal("wlan0", reply);
            other.close();
        }
    }

    /// <summary>
    /// Cases: the non-ASCII name "Büro" is refused, an empty or 9-character WEP key is refused, an
    /// identity with a space is refused, "secret" (6 characters) is under the 8-character PSK
    /// minimum, and 64 characters ending in 'g' is not hex. The last case is expected to pass.
    /// </summary>
    [Theory]
    [InlineData(AuthType.AUTH_NONE, "Büro", "cafe", "", "", "", "Invalid Profile Name")]
    [InlineData(AuthType.AUTH_NONE, "", "home", "", "", "", "Duplicate profile name or SSID")]
    [InlineData(AuthType.AUTH_NONE, "", "", "", "", "", "Invalid SSID")]
    [InlineData(AuthType.AUTH_WEP, "", "lab", "", "", "", "Invalid WEP key")]
    [InlineData(AuthType.AUTH_WEP, "", "lab", "", "012345678", "", "Invalid WEP key1")]
    [InlineData(AuthType.AUTH_IEEE8021X, "", "dyn", "", "", "bob smith", "Invalid identity")]
    [InlineData(AuthType.AUTH_WPA2_PSK, "", "cafe", "secret", "", "", "PSK key must be at least 8 characters long")]
    [InlineData(AuthType.AUTH_WPA2_PSK, "", "cafe", "0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdeg", "", "", "Hex PSK key must contain only valid hex digits")]
    [InlineData(AuthType.AUTH_WPA2_EAP, "", "corp", "", "", "bob", "Invalid password")]
    [InlineData(AuthType.AUTH_WPA2_PSK, "Home", "cafe", "secret123", "", "", null)]
    public void NetworkFormValidatesBeforeSaving(AuthType mode, string name, string ssid, string psk, string wepKey, string identity, string message)
    {
        // The existing network with ssid "home" is what makes the second case a duplicate.
        using (Bench b = new Bench(Bench.Cafe, "network={\n\tssid=\"home\"\n}\n"))
        using (NetworkForm form = new NetworkForm(b.Main, new NetworkProfile(b.Main), false))
        {
            form.Show();
            // The SelectedIndex values come from the enums, so these cases rely on the combo items
            // being listed in enum order.
            Bench.Get<ComboBox>(form, "authenticationComboBox").SelectedIndex = (int)mode;
            Bench.Get<ComboBox>(form, "eapMethodComboBox").SelectedIndex = (int)EapType.EAP_PEAPV0_MSCHAPV2;
            Bench.Get<TextBox>(form, "nameTextBox").Text = name;
            Bench.Get<TextBox>(form, "ssidTextBox").Text = ssid;
            Bench.Get<TextBox>(form, "pskTextBox").Text = psk;
            Bench.Get<TextBox>(form, "wepKey1TextBox").Text = wepKey;
            Bench.Get<TextBox>(form, "identityTextBox").Text = identity;
            bool valid = false;

            // MessageOf returns the text of the message shown while validate runs, which is null
            // when nothing is shown.
            Assert.Equal(message, Bench.MessageOf(() => valid = (bool)Bench.Call(form, "validate")));
            // validate must return true exactly when no message was shown.
            Assert.Equal(message == null, valid);
        }
    }

    [Theory]
    [InlineData(EapType.EAP_TLS, "", "", "Invalid private key")]
    [InlineData(EapType.EAP_TLS, "\\k.pfx", "", "Invalid private key password")]
    [InlineData(EapType.EAP_TLS, "cert://Client", "", null)]
    [InlineData(EapType.EAP_FAST_GTC, "", "\\pac\\tunnel·.pac", "Invalid tunnel PAC")]
    public void NetworkFormValidatesTheCredentialsOfTheEapMethod(EapType eap, string privateKey, string pac, string message)
    {
        using (Bench b = new Bench(Bench.Cafe))
        using (NetworkForm form = new NetworkForm(b.Main, new NetworkProfile(b.Main), false))
        {
            form.Show();
            Bench.Get<ComboBox>(form, "authenticationComboBox").SelectedIndex = (int)AuthType.AUTH_WPA_EAP;
            Bench.Get<ComboBox>(form, "eapMethodComboBox").SelectedIndex = (int)eap;
            Bench.Get<TextBox>(form, "ssidTextBox").Text = "corp";
            Bench.Get<TextBox>(form, "identityTextBox").Text = "bob";
            Bench.Get<TextBox>(form, "passwordTextBox").Text = "pw";
            Bench.Get<TextBox>(form, "privateKeyTextBox").Text = privateKey;
            Bench.Get<TextBox>(form, "tunnelPacTextBox").Text = pac;

            // Only the message matters here, so validate's return value is ignored.
            Assert.Equal(message, Bench.MessageOf(() => Bench.Call(form, "validate")));
        }
    }

    [Fact]
    public void NetworkFormScrollsToTheLastFieldOfTheMethodInsideTheForm()
    {
        using (Bench b = new Bench(Bench.Cafe))
        using (NetworkForm form = new NetworkForm(b.Main, new NetworkProfile(b.Main), false))
        {
            form.Show();
            Bench.Get<ComboBox>(form, "authenticationComboBox").SelectedIndex = (int)AuthType.AUTH_WPA_EAP;
            Bench.Get<ComboBox>(form, "eapMethodComboBox").SelectedIndex = (int)EapType.EAP_FAST_GTC;
            // Pumping messages lets the form lay out the fields of the chosen EAP method before
            // the panel is scrolled.
            Application.DoEvents();
            // 10000 is beyond any content height, so the panel scrolls as far down as it can.
            Bench.Get<Panel>(form, "NetworkProfilePanel").AutoScrollPosition = new Point(0, 10000);
            ComboBox last = Bench.Get<ComboBox>(form, "provisionComboBox");

            // Converts the bottom-left corner of provisionComboBox into form coordinates, then
            // checks that it falls inside the client area.
            Assert.InRange(form.PointToClient(last.PointToScreen(new Point(0, last.Height))).Y, 0, form.ClientSize.Height);
        }
    }
}
