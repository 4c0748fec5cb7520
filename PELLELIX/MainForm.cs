/*
 * Gives a Windows CE front end to a supplicant that it reaches through a text control interface.
 * ctrl_iface holds a command connection and an event (monitor) connection. It polls the monitor
 * every second on the UI thread and passes each event string to the registered callbacks. MainForm
 * creates that link on load and lists networks from LIST_NETWORKS, then lists them again after
 * each event or closed dialog. NetworkProfile turns a network id into typed settings by sending
 * one GET_NETWORK query per field through MainForm.comm, so comm must be open before
 * paramsFromConfig runs. CertStore is a dialog that lists certificate names from a current-user
 * system store and returns the chosen one.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using Microsoft.WindowsCE.Forms;

/// <summary>
/// Signature of the event handlers that ctrl_iface calls with each message read from its monitor
/// connection.
/// </summary>
public delegate void callbacks(string buf);

namespace PELLELIX
{
	public enum AuthType
	{
		AUTH_NONE,        // Open
		AUTH_WEP,         // Open with WEP
		AUTH_IEEE8021X,   // 802.1x with dynamic WEP
		AUTH_WPA_PSK,     // WPA PSK
		AUTH_WPA_EAP,     // WPA 802.1x
		AUTH_WPA2_PSK,    // WPA2 PSK
		AUTH_WPA2_EAP,    // WPA2 802.1x
		AUTH_IBSS,        // Ad hoc network (no encryption)
		AUTH_IBSS_WEP,    // Ad hoc network with WEP
		AUTH_CCKM	      // CCKM	
	};

	/// <summary>
	/// Order matters: paramsFromConfig casts an index into eapString straight to this enum, so the
	/// entries here and there must stay in step.
	/// </summary>
	public enum EapType
	{
		EAP_FAST_MSCHAPV2,
		EAP_FAST_GTC,
		EAP_FAST_TLS,
		EAP_LEAP, 
		EAP_PEAPV0_MSCHAPV2,
		EAP_PEAPV1_MSCHAPV2,
		EAP_PEAPV1_GTC,
		EAP_PEAPV1_TLS,
		EAP_TLS,
		EAP_TTLS_MD5,
		EAP_TTLS_MSCHAPV2,
		EAP_TTLS_GTC
	};

	public enum EncrType
	{
		/// <summary>
		/// ENCR_OPEN = 0 restarts the count, so ENCR_OPEN shares value 0 with ENCR_TKIP and
		/// ENCR_SHARED shares value 1 with ENCR_CCMP; the WEP cases reuse those two values to mean
		/// open or shared.
		/// </summary>
		ENCR_TKIP, ENCR_CCMP, ENCR_TKIP_CCMP, ENCR_OPEN = 0, ENCR_SHARED
	};

	/// <summary>
	/// Typed view of one configured network, filled from control-interface queries by
	/// paramsFromConfig; the fields are public so the dialogs can read and set them.
	/// </summary>
	public class NetworkProfile
	{
		public MainForm main;
		/// <summary>
		/// Stays -1 for a profile not loaded from the configuration, such as the one MainForm
		/// passes when adding a network.
		/// </summary>
		public int networkid = -1;
		public string ssid;
		public string name;
		public int band;
		public AuthType auth;
		public EncrType encr;
		public EapType eap;
		public string psk;
		public string identity;
		public string anonyid;
		public string password;
		public int prompt_passwd;       // determines if we save the password with this profile
		public int proactive_key_caching;// determines if pkc is on when doing 802.1x
		public string ca_cert;
		public string client_cert;
		public string private_key_passwd;
		public string private_key;
		public bool wep_key_hex;
		/// <summary>
		/// Slots 0 to 3 hold the values read from wep_key0 to wep_key3; a slot with no value stays
		/// null.
		/// </summary>
		public string[] wep_key = new string[4];
		public int wep_tx_keyidx;
		/// <summary>
		/// Set only for FAST profiles, from the digit after "fast_provisioning=" in phase1: 1, 2 or
		/// 3, otherwise 0.
		/// </summary>
		public int fast_provisioning;
		public string pac_file;
		public string pac_file_machine;
		
		/// <summary>
		/// Indexed in step with EapType; used to map an eap reply that equals one of these strings
		/// exactly.
		/// </summary>
		private string[] eapString = { "FAST-MSCHAPV2", 
									   "FAST-GTC",
									   "FAST-TLS",
									   "LEAP",
									   "PEAPv0-MSCHAPV2",
									   "PEAPv1-MSCHAPV2",
									   "PEAPv1-GTC",
									   "PEAPv1-TLS",
									   "TLS",
									   "TTLS-MD5",
									   "TTLS-MSCHAPV2",
									   "TTLS-GTC" };

		public NetworkProfile(MainForm mf)
		{
			main = mf;
		}

		/// <summary>
		/// Fills the fields by querying each setting of network nid in turn, and later queries can
		/// override earlier ones. auth starts from mode and is then replaced by key_mgmt. After
		/// that, WEP in pairwise or any wep_key turns an open or ad hoc result into its WEP form. A
		/// setting that is not returned keeps its default (AUTH_NONE, ENCR_TKIP, EAP_FAST_GTC) or
		/// its previous value.
		/// </summary>
		public void paramsFromConfig(int nid)
		{
			networkid = nid;
			auth = AuthType.AUTH_NONE;
			encr = EncrType.ENCR_TKIP;
			eap = EapType.EAP_FAST_GTC;

			string param = "";
			string strnid = nid.ToString();
			if (getNetworkInfo(strnid, "ssid", ref param))
			{
				// Removes the first and last characters, the quotes around a string value:
				// "\"home\"" becomes home.
				ssid = param.Substring(1, param.Length-2);
			}

			if (getNetworkInfo(strnid, "name", ref param))
			{
				name = param.Substring(1, param.Length-2);
			}

			if (getNetworkInfo(strnid, "band", ref param))
			{
				band = int.Parse(param);
			}

			if (getNetworkInfo(strnid, "mode", ref param))
			{
				// Any "1" in the reply selects an ad hoc network.
				if (param.IndexOf("1") >= 0)
				{
					auth = AuthType.AUTH_IBSS;
				}
			}


			// 2 for RSN or WPA2, 1 for WPA, 0 otherwise; only the value 2 changes the result
			// below.
			int wpa2mode = 0;
			if(getNetworkInfo(strnid, "proto", ref param)) {
				if(param.IndexOf("RSN") >= 0 || param.IndexOf("WPA2") >= 0) {
					wpa2mode = 2;
				} else if(param.IndexOf("WPA") >= 0) {
					wpa2mode = 1;
				}
            }

			if (getNetworkInfo(strnid, "key_mgmt", ref param))
			{
				// WPA-EAP is tested first, so a reply such as "WPA-PSK WPA-EAP" gives an EAP type.
				if (param.IndexOf("WPA-EAP")>=0)
				{
					auth = wpa2mode == 2 ? AuthType.AUTH_WPA2_EAP : AuthType.AUTH_WPA_EAP;
				}
				else if (param.IndexOf("WPA-PSK")>=0)
				{
					auth = wpa2mode == 2 ? AuthType.AUTH_WPA2_PSK : AuthType.AUTH_WPA_PSK;
				}
				else if (param.IndexOf("IEEE8021X")>=0)   // both 8021X+WEP and WEAK need IEEE8021X
				{
					auth = AuthType.AUTH_IEEE8021X;
				}
				else if (param.IndexOf("CCKM")>=0)
				{
					auth = AuthType.AUTH_CCKM;
				}
			}

			if (getNetworkInfo(strnid, "pairwise", ref param))
			{
				// "CCMP TKIP" gives ENCR_TKIP_CCMP, and "CCMP" alone gives ENCR_CCMP.
				if (param.IndexOf("CCMP")>=0)
				{
					if (param.IndexOf("TKIP")>=0)
					{
						encr = EncrType.ENCR_TKIP_CCMP;
					}
					else
					{
						encr = EncrType.ENCR_CCMP;
					}
				}
				else if (param.IndexOf("TKIP")>=0)
				{
					encr = EncrType.ENCR_TKIP;
				}
				else if (param.IndexOf("WEP") >= 0) {
					// WEP adds encryption only to open or ad hoc networks; any other auth value is
					// left unchanged.
					if (auth == AuthType.AUTH_NONE) {
						auth = AuthType.AUTH_WEP;
					} else if (auth == AuthType.AUTH_IBSS) {
						auth = AuthType.AUTH_IBSS_WEP;
					}
				}
			}

			if (getNetworkInfo(strnid, "psk", ref param))
			{
				// A quoted value is a passphrase and loses its quotes; an unquoted one is kept as
				// it stands.
				if (param.Length>=2 && param.StartsWith("\"")) // to skip the "\"" "\""
				{
					psk = param.Substring(1,param.Length-2);
				}
				else
				{
					psk = param;
				}
			}

			if (getNetworkInfo(strnid, "identity", ref param))
			{
				if (param.Length>=2) // to skip the "\"" "\""
				{
					identity = param.Substring(1, param.Length-2);
				}
			}

			if (getNetworkInfo(strnid, "anonymous_identity", ref param))
			{
				if (param.Length>=2) // to skip the "\"" "\""
				{
					anonyid = param.Substring(1, param.Length-2);
				}
			}

			if (getNetworkInfo(strnid, "password", ref param))
			{
				if (param.Length>=2) // to skip the "\"" "\""
				{
					password = param.Substring(1, param.Length-2);
				}
			}

			if (getNetworkInfo(strnid, "prompt_passwd", ref param))
			{
				if(param.Length>=1)
				{
					prompt_passwd = System.Convert.ToInt32(param);
				}
			}

			if (getNetworkInfo(strnid, "proactive_key_caching", ref param))
			{
				if(param.Length>=1)
				{
					proactive_key_caching = System.Convert.ToInt32(param);
				}
			}

            if (getNetworkInfo(strnid, "ca_cert", ref param))
			{
				if (param.Length>=2) // to skip the "\"" "\""
				{
					ca_cert = param.Substring(1, param.Length-2);
				}
			}

			if (getNetworkInfo(strnid, "client_cert", ref param))
			{
				if (param.Length>=2) // to skip the "\"" "\""
				{
					client_cert = param.Substring(1, param.Length-2);
				}
			}

			if (getNetworkInfo(strnid, "private_key_passwd", ref param))
			{
				if (param.Length>=2) // to skip the "\"" "\""
				{
					private_key_passwd = param.Substring(1, param.Length-2);
				}
			}
			
			if (getNetworkInfo(strnid, "private_key", ref param))
			{
				if (param.Length>=2) // to skip the "\"" "\""
				{
					private_key = param.Substring(1, param.Length-2);
				}
			}

			if (getNetworkInfo(strnid, "eap", ref param))
			{
				if (param.Length>=1)
				{
					string phase2str = "";
					// The eap reply picks the family, and phase2 (and for PEAP and FAST also
					// phase1) picks the inner method; a phase2 with none of the tested names
					// leaves eap unchanged.
					if (param.IndexOf("TTLS") >= 0)
					{
						if(getNetworkInfo(strnid, "phase2", ref phase2str) && phase2str.Length>=1)
						{
							if(phase2str.IndexOf("GTC")>=0)
							{
								eap = EapType.EAP_TTLS_GTC;
							}
							else if(phase2str.IndexOf("MD5")>=0)
							{
								eap = EapType.EAP_TTLS_MD5;
							}
							else if(phase2str.IndexOf("MSCHAPV2")>=0)
							{
								eap = EapType.EAP_TTLS_MSCHAPV2;
							}
						}
					}
					else if (param.IndexOf("PEAP") >= 0)
					{
						if(getNetworkInfo(strnid, "phase2", ref phase2str) && phase2str.Length>=1)
						{
							if(phase2str.IndexOf("auth=GTC")>=0)
							{
								eap = EapType.EAP_PEAPV1_GTC;
							}
							else if(phase2str.IndexOf("auth=TLS")>=0)
							{
								eap = EapType.EAP_PEAPV1_TLS;
							}
							else if(phase2str.IndexOf("auth=MSCHAPV2")>=0)
							{
								// MSCHAPV2 inside PEAP is version 0 only when phase1 contains
								// "peapver=0"; any other phase1 gives version 1, and a missing
								// phase1 leaves eap unchanged.
								if(getNetworkInfo(strnid, "phase1", ref phase2str) && phase2str.Length>=1)
								{
									if(phase2str.IndexOf("peapver=0")>=0)
									{
										eap = EapType.EAP_PEAPV0_MSCHAPV2;
									}
									else
									{
										eap = EapType.EAP_PEAPV1_MSCHAPV2;
									}
								}
							}
						}
					}
					else if (param.IndexOf("FAST") >= 0)
					{
						if(getNetworkInfo(strnid, "phase2", ref phase2str) && phase2str.Length>=1)
						{
							if(phase2str.IndexOf("auth=GTC")>=0)
							{
								eap = EapType.EAP_FAST_GTC;
							}
							else if(phase2str.IndexOf("auth=TLS")>=0)
							{
								eap = EapType.EAP_FAST_TLS;
							}
							else if(phase2str.IndexOf("autheap=MSCHAPV2")>=0)
							{
								eap = EapType.EAP_FAST_MSCHAPV2;
							}
							
							// get fast provisioning
							if(getNetworkInfo(strnid, "phase1", ref phase2str) && phase2str.Length>=1)
							{
								string fp_identifier = "fast_provisioning=";
								// "fast_provisioning=1" in phase1 gives 1; the checks run for 1, 2
								// and 3 in that order, and anything else gives 0.
								if(phase2str.IndexOf(fp_identifier + "1") >= 0)
								{
									fast_provisioning = 1;
								}
								else if(phase2str.IndexOf(fp_identifier + "2") >= 0)
								{
									fast_provisioning = 2;
								}
								else if(phase2str.IndexOf(fp_identifier + "3") >= 0)
								{
									fast_provisioning = 3;
								}
								else
								{
									fast_provisioning = 0;
								}

								// The PAC files are read into phase2str, so param still holds the
								// eap reply for the FAST check below.
								if (getNetworkInfo(strnid, "pac_file", ref phase2str))
								{
									if (phase2str.Length>=2) // to skip the "\"" "\""
									{
										pac_file = phase2str.Substring(1, phase2str.Length-2);
									}
								}
								
								if (getNetworkInfo(strnid, "pac_file_machine", ref phase2str))
								{
									if (phase2str.Length>=2) // to skip the "\"" "\""
									{
										pac_file_machine = phase2str.Substring(1, phase2str.Length-2);
									}
								}
							}
						}
					}

					// For FAST, phase2 is read again and sets eap once more; this last branch
					// matches MSCHAPV2 anywhere in phase2, not only after "autheap=".
					if(param.IndexOf("FAST")>=0)
					{
						if(getNetworkInfo(strnid, "phase2", ref phase2str) && phase2str.Length>=1)
						{
							if(phase2str.IndexOf("auth=GTC")>=0)
							{
								eap = EapType.EAP_FAST_GTC;
							}
							else if(phase2str.IndexOf("auth=TLS")>=0)
							{
								eap = EapType.EAP_FAST_TLS;
							}
							else if(phase2str.IndexOf("MSCHAPV2")>=0)
							{
								eap = EapType.EAP_FAST_MSCHAPV2;
							}
						}
					}
					else
					{
						// search a match from otherlines
						for(int i = 0; i < eapString.Length; i++)
						{
							// Exact match only: "LEAP" maps to EAP_LEAP through index 3, while
							// "PEAP" or "TTLS" replies match nothing here and keep the type set
							// above.
							if(param == eapString[i])
							{
								eap = (EapType)i;
								break;
							}
						}
					}
				}  // end of eap setting
			}

			/* in order to allow ccx wep */
			wep_key_hex = true;
			// Checks wep_key0 to wep_key3.
			for (int i=0; i<4; ++i)
			{
				string item = "wep_key" + System.Convert.ToString(i);
				if (getNetworkInfo(strnid, item, ref param))
				{
					// Requires more than two characters, so a bare pair of quotes is skipped.
					if (param.Length>2)
					{
						// Quoted keys are text and clear wep_key_hex, while unquoted keys are kept
						// as hex; for example "\"abcde\"" stores abcde and sets wep_key_hex to
						// false. A single quoted key clears the flag for the whole profile.
						if (param.StartsWith("\""))
						{
							wep_key_hex = false;
							wep_key[i] = param.Substring(1, param.Length-2);
						}
						else
						{
							wep_key[i] = param;
						}
						if (auth == AuthType.AUTH_NONE) {
							auth = AuthType.AUTH_WEP;
						} else if (auth == AuthType.AUTH_IBSS) {
							auth = AuthType.AUTH_IBSS_WEP;
						}
					}
				}
			}

			// The key index and the authentication algorithm are read only for static or dynamic
			// WEP.
			if (auth == AuthType.AUTH_WEP || auth == AuthType.AUTH_IBSS_WEP || auth == AuthType.AUTH_IEEE8021X)
			{
				/* "encr" defaults to ENCR_TKIP (when populating dialog, and this is not "open/shared") */
				if (getNetworkInfo(strnid, "wep_tx_keyidx", ref param))
				{
					if (param.Length>=1)
					{
						wep_tx_keyidx = System.Convert.ToInt16(param);
					}
				}

				if (getNetworkInfo(strnid, "auth_alg", ref param))
				{
					if (param.Length >= 1)
					{
						// SHARED gives ENCR_CCMP, which has the same value as ENCR_SHARED;
						// anything else gives ENCR_TKIP, the value of ENCR_OPEN.
						if (param.IndexOf("SHARED") >= 0)
						{
							encr = EncrType.ENCR_CCMP;
						}
						else
						{
							encr = EncrType.ENCR_TKIP;
						}
					}
				}
			} 
			/* dynamic wep with 802.1x still not have encr configed */
			if (auth == AuthType.AUTH_IEEE8021X) 
			{
				/* to support /etc/wpa_supplicant_gui.conf or older version */
				encr = EncrType.ENCR_TKIP;
			}
		}


		/// <summary>
		/// Builds "GET_NETWORK &lt;id&gt; &lt;param&gt;" and returns the raw value through reply.
		/// It returns false when comm is not connected, when the exchange fails, or when the reply
		/// starts with FAIL or UNKNOWN COMMAND.
		/// </summary>
		private bool getNetworkInfo(string id, string param, ref string reply)
		{
			string request = "GET_NETWORK " + id + " " + param;
			return main.comm.request(request, ref reply);
		}

	};

	/// <summary>
	/// Holds two connections to one interface's control socket: ctrl for request/reply commands,
	/// and monitor, which is attached to receive events. A one-second Windows Forms timer drains
	/// monitor on the UI thread and hands each message to the registered callbacks.
	/// </summary>
	public class ctrl_iface
	{
		wpa_ctrl monitor, ctrl;
		string iface;
		string ctrl_iface_dir;
		bool isUp;
		callbacks cb_multi;
		/// <summary>
		/// Starts in the constructor, before any connection is open; ticks with no monitor
		/// connection do nothing.
		/// </summary>
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		/// <summary>
		/// When true, each command sent through request is first written to the console.
		/// </summary>
		public bool bOutputCommands;

		public ctrl_iface()
		{
			monitor = new wpa_ctrl();
			ctrl    = new wpa_ctrl();
			iface   = "";
			ctrl_iface_dir = "";
			isUp    = false;
			bOutputCommands = false;

			timer.Interval = 1000;
			timer.Tick += new EventHandler(timer_handler);
			timer.Enabled = true;
		}

		/// <summary>
		/// The finalizer closes both connections and stops the timer.
		/// </summary>
		~ctrl_iface()
		{
			ctrl.close();
			monitor.detach();
			monitor.close();

			if (timer != null) {
				timer.Enabled = false;
			}
		}

		/// <summary>
		/// An empty ifname asks the default control interface for INTERFACES and takes the whole
		/// reply as the name. Open connections are closed first, and ctrl is closed again if
		/// monitor cannot open. So isUp ends true only when both are open and monitor is attached.
		/// </summary>
		public bool open_connection(string ifname)
		{
			isUp = false;

			if (ifname.Length>0)
			{
				iface = ifname;
			}
			else
			{
				string reply = "";
				iface = "";
				if (ctrl.open(""))
				{
					if (ctrl.request("INTERFACES", ref reply))
					{
						iface = reply;
					}
					ctrl.close();
				}
			}
			if (iface.Length == 0)
			{
				return false;
			}

			if (ctrl.is_connected())
			{
				ctrl.close();
			}

			if (monitor.is_connected())
			{
				monitor.close();
			}

			if (!ctrl.open(iface))
			{
				return false;
			}

			if (!monitor.open(iface))
			{
				ctrl.close();
				return false;
			}

			monitor.attach();
			isUp = true;
			
			return true;
		}

		/// <summary>
		/// Returns false without sending anything when ctrl is closed.
		/// </summary>
		public bool request(string cmd, ref string reply)
		{
			if (!ctrl.is_connected())
			{
				return false;
			}

			if (bOutputCommands)
			{
				Console.WriteLine("==> " + cmd);
			}

			// A failed exchange triggers a reconnect with interface discovery before failure is
			// reported; the command itself is not retried.
			if (! ctrl.request(cmd, ref reply))
			{
				open_connection("");
				return false;
			}

			if (reply.StartsWith("FAIL")) {
				return false;
			}

			if (reply.StartsWith("UNKNOWN COMMAND")) {
				return false;
			}

			return true;
		}

		public void timer_handler(object sender, EventArgs args)
		{
			// Only ticks from this object's own timer poll the monitor.
			if (sender == timer)
			{
				keep_alive();
			}
		}

		void keep_alive()
		{
			if (monitor.is_connected())
			{
				receive_msgs();
			}
		}

		void receive_msgs()
		{
			string buf = "";

			// Reads every pending message in one tick; a message that fails to read is dropped.
			while (monitor.pending())
			{
				if (monitor.recv(ref buf)) {
					if (cb_multi != null) {
						cb_multi(buf);
					}
				}
			}
		}

		public void register_process_msg_cb(callbacks callback)
		{
			// Delegates combine, so each registered handler runs once per message in registration
			// order; a handler registered twice is called twice.
			cb_multi += callback;
		}

		public bool is_connection_up()
		{
			return isUp;
		}

		public void set_dir(string dir)
		{
			ctrl_iface_dir = dir;
		}

		public void set_iface(string set_iface)
		{
			this.iface = set_iface;
		}

		public string get_iface()
		{
			return this.iface;
		}

		/// <summary>
		/// Same query as NetworkProfile.getNetworkInfo, but it takes an int id.
		/// </summary>
		public bool get_network_info(int network_id, string param, ref string reply)
		{
			string cmd = "GET_NETWORK " + network_id + " " + param;
			if (this.request(cmd, ref reply) == true) {
				return true;
			}
			return false;
		}
	}


	public enum LIST_INFO_ITEMS 
	{
		IP_ADDR,
		SUBNET,
		GATEWAY,
		DHCP_SERVER,
		LEASE_START,
		LEASE_END,
		MAC_ADDR,
		DEV_NAME,
		DNS_SERVER,
		PRIMARY_WINS,
		SEC_WINS,
		SYS_TIME,
		REG_DOMAIN,
	}

	/// <summary>
	/// Modal picker that lists the simple display names of every certificate in one current-user
	/// system store. It returns the selected name through CertName with DialogResult.OK.
	/// </summary>
	public class CertStore : System.Windows.Forms.Form
	{
		const int CERT_STORE_PROV_SYSTEM = 10;
		const uint CERT_STORE_NO_CRYPT_RELEASE_FLAG = 0x00000001; 
		const int CERT_SYSTEM_STORE_CURRENT_USER_ID = 1;
		const int CERT_SYSTEM_STORE_LOCATION_SHIFT = 16;
		/// <summary>
		/// 1 &lt;&lt; 16 gives 0x10000; combined below with CERT_STORE_NO_CRYPT_RELEASE_FLAG, it
		/// gives 0x10001.
		/// </summary>
		const uint CERT_SYSTEM_STORE_CURRENT_USER =(CERT_SYSTEM_STORE_CURRENT_USER_ID << CERT_SYSTEM_STORE_LOCATION_SHIFT);
		const uint CERT_NAME_SIMPLE_DISPLAY_TYPE = 4;
		const uint CERT_NAME_FRIENDLY_DISPLAY_TYPE = 5;
		const uint CERT_NAME_ISSUER_FLAG = 0x1;

		private string strCertName = "";

		[System.Runtime.InteropServices.DllImport("aygshell.dll")]
		public static extern bool SHSipPreference(IntPtr hWnd , int st) ;
		[System.Runtime.InteropServices.DllImport("crypt32.dll",SetLastError=true,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern System.IntPtr CertOpenStore(int storeProvider,uint dwMsgAndEncodingType,System.IntPtr hCryptProv,uint dwFlags,System.String pvPara);
		[System.Runtime.InteropServices.DllImport("crypt32.dll",SetLastError=true)]
		public static extern bool CertCloseStore(System.IntPtr hCertStore,uint dwFlags);
		[System.Runtime.InteropServices.DllImport("crypt32.dll",SetLastError=true)]
		public static extern bool CertGetNameString (System.IntPtr pCertContext,
			uint dwType,uint dwFlags,System.IntPtr pTypeParameter,
			System.Text.StringBuilder str,uint cch);
		[System.Runtime.InteropServices.DllImport("crypt32.dll",SetLastError=true)]
		public static extern System.IntPtr CertEnumCertificatesInStore(System.IntPtr storeProvider,System.IntPtr prevCertContext); 

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.ListBox lstCerts;
		private System.Windows.Forms.Panel buttonPanel;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Label lblCertBanner;
		protected System.Windows.Forms.MainMenu mainMenu1;
		protected System.Windows.Forms.MenuItem mnuOk;
		private System.Windows.Forms.MenuItem mnuCancel;

		/// <summary>
		/// strStoreName is the system store name passed to CertOpenStore. ROOT, MY and CA also set
		/// the banner, and any other name keeps the designer banner text.
		/// </summary>
		public CertStore(string strStoreName)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			IntPtr hCertStore = IntPtr.Zero;
			IntPtr pCertContext = IntPtr.Zero;
			SHSipPreference(this.Handle, 2);
			
			OperatingSystem osVersion = Environment.OSVersion;
			// OS version 5.0 is handled as Smartphone: no menu, full screen, and the button panel
			// for OK/Cancel. Other versions use the menu and hide the panel.
			if (osVersion.Version.Major == 5 && osVersion.Version.Minor == 0)  // Smartphone
			{
				mainMenu1.Dispose(); //remove the menu
				this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			}
			else  // Pocket Pc
			{
				buttonPanel.Hide();		// Don't need this in PPC (we can choose OK/Cancel in menu)
			}

			if (strStoreName == "ROOT")
			{
				lblCertBanner.Text = "Installed Root Certificates";
			}
			else if (strStoreName == "MY")
			{
				lblCertBanner.Text = "Installed Personal Certificates";
			}
			else if (strStoreName == "CA")
			{
				lblCertBanner.Text = "Installed CA Certificates";
			}

			// When the store cannot be opened, the list stays empty.
			hCertStore = CertOpenStore(CERT_STORE_PROV_SYSTEM, 0,
				IntPtr.Zero,
				CERT_SYSTEM_STORE_CURRENT_USER | CERT_STORE_NO_CRYPT_RELEASE_FLAG,
				strStoreName);

			if (hCertStore != IntPtr.Zero)
			{
				lstCerts.Items.Clear();
				// Each call takes the previous context and returns the next one, or zero after the
				// last; passing zero starts at the first.
				while((pCertContext = CertEnumCertificatesInStore(hCertStore,pCertContext)) != IntPtr.Zero)
				{
					// A fresh 255-character buffer is used for each certificate; names that cannot
					// be fetched are left out of the list.
					StringBuilder szSimpleName = new StringBuilder(255);
					uint cByte = 255;
				
					bool bRetval = CertGetNameString(pCertContext,
						CERT_NAME_SIMPLE_DISPLAY_TYPE,
						0,
						IntPtr.Zero,
						szSimpleName,
						cByte);

					if (bRetval) 
					{
						lstCerts.Items.Add(szSimpleName.ToString());
					}
				}
				CertCloseStore(hCertStore,0);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Empty until OK is chosen with a selection.
		/// </summary>
		public string CertName
		{
			get { return strCertName; }
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void cmdOk_Click(object sender, System.EventArgs e)
		{
			// OK without a selection shows a message and leaves the dialog open.
			if (lstCerts.SelectedItem == null)
			{
				MessageBox.Show("Please Select A Certificate",
					"Invalid Selection",
					MessageBoxButtons.OK,
					MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
			}
			else
			{
				strCertName = lstCerts.SelectedItem.ToString();
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		/// <summary>
		/// Same check as cmdOk_Click, for the menu used on non-Smartphone versions.
		/// </summary>
		private void mnuOk_Click(object sender, System.EventArgs e)
		{
			if (lstCerts.SelectedItem == null)
			{
				MessageBox.Show("Please Select A Certificate",
					"Invalid Selection",
					MessageBoxButtons.OK,
					MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
			}
			else
			{
				strCertName = lstCerts.SelectedItem.ToString();
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private void mnuCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lstCerts = new System.Windows.Forms.ListBox();
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOk = new System.Windows.Forms.Button();
			this.lblCertBanner = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuOk = new System.Windows.Forms.MenuItem();
			this.mnuCancel = new System.Windows.Forms.MenuItem();
			this.buttonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// lstCerts
			// 
			this.lstCerts.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)| System.Windows.Forms.AnchorStyles.Left)));
			this.lstCerts.Location = new System.Drawing.Point(4, 32);
			this.lstCerts.Name = "lstCerts";
			this.lstCerts.Size = new System.Drawing.Size(233, 198);
			this.lstCerts.TabIndex = 0;
			// 
			// buttonPanel
			// 
			this.buttonPanel.Controls.Add(this.cmdCancel);
			this.buttonPanel.Controls.Add(this.cmdOk);
			this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonPanel.Location = new System.Drawing.Point(0, 232);
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.Size = new System.Drawing.Size(240, 36);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(145, 7);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(72, 24);
			this.cmdCancel.TabIndex = 1;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// cmdOk
			// 
			this.cmdOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOk.Location = new System.Drawing.Point(25, 7);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(72, 24);
			this.cmdOk.TabIndex = 0;
			this.cmdOk.Text = "OK";
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// lblCertBanner
			// 
			this.lblCertBanner.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblCertBanner.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblCertBanner.Location = new System.Drawing.Point(0, 0);
			this.lblCertBanner.Name = "lblCertBanner";
			this.lblCertBanner.Size = new System.Drawing.Size(240, 20);
			this.lblCertBanner.Text = "Installed Root Certificates";
			this.lblCertBanner.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.mnuOk);
			this.mainMenu1.MenuItems.Add(this.mnuCancel);
			// 
			// mnuOk
			// 
			this.mnuOk.Text = "OK";
			this.mnuOk.Click += new System.EventHandler(this.mnuOk_Click);
			// 
			// mnuCancel
			// 
			this.mnuCancel.Text = "Cancel";
			this.mnuCancel.Click += new System.EventHandler(this.mnuCancel_Click);
			// 
			// CertStore
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.lblCertBanner);
			this.Controls.Add(this.buttonPanel);
			this.Controls.Add(this.lstCerts);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "CertStore";
			this.Text = "Certificate Store";
			this.buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}

	/// <summary>
	/// Main window: lists the configured networks, with "*" after the id of the current one, and
	/// opens the Scan and Network windows. Every other form is handed this one.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shared link to the control interface; the other forms and NetworkProfile send their
		/// queries through it. It is null until the form has loaded.
		/// </summary>
		public ctrl_iface comm;
		public System.Windows.Forms.ListView multiNetworkListBox;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mnuScan;
		private System.Windows.Forms.MenuItem mnuAdd;
		private System.Windows.Forms.MenuItem mnuEdit;
		private System.Windows.Forms.MenuItem mnuExit;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// The callback is registered before the connection opens, and the first list is built
		/// right after.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			comm = new ctrl_iface();
			comm.register_process_msg_cb(new callbacks(process_msg));
			comm.open_connection("");
			UpdateNetworkList();
		}

		/// <summary>
		/// Shows an event from the supplicant in the status line and lists the networks again.
		/// </summary>
		private void process_msg(string buf)
		{
			// Called from the timer tick on the UI thread, so the label can be set directly.
			lblStatus.Text = buf;
			UpdateNetworkList();
		}

		/// <summary>
		/// One row per LIST_NETWORKS line after the header: id (with "*" for [CURRENT]), profile
		/// name (the SSID when it has none) and SSID.
		/// </summary>
		private void UpdateNetworkList()
		{
			string reply = "";
			// The first line of the reply is a column header.
			bool skip = true;
			multiNetworkListBox.Items.Clear();

			// On failure the list stays empty.
			if (!comm.request("LIST_NETWORKS", ref reply))
			{
				return;
			}

			foreach (string line in reply.Split(new char[] {'\n'}))
			{
				if (skip)
				{
					skip = false;
					continue;
				}

				// Example line "0\thome\tany\t[CURRENT]": id 0, SSID home, flags in the fourth
				// column. The row shows "0*", then the profile name without its quotes (or home
				// when there is none), then home.
				string[] data = line.Split(new char[] {'\t'});
				string id = data[0];
				string ssid = (data.Length > 1) ? data[1] : "";
				string name = "";
				// Costs one extra GET_NETWORK query per row.
				if (comm.request("GET_NETWORK " + id + " name", ref name) && name.Length >= 2)
				{
					name = name.Substring(1, name.Length-2);
				}
				else
				{
					name = "";
				}

				if (data.Length > 3 && data[3].IndexOf("[CURRENT]") >= 0)
				{
					id += "*";
				}

				multiNetworkListBox.Items.Add(new ListViewItem(new string[] {id, (name.Length == 0) ? ssid : name, ssid}));
			}
		}

		private void mnuScan_Click(object sender, System.EventArgs e)
		{
			ScanForm scanForm = new ScanForm(this);
			scanForm.ShowDialog();
			UpdateNetworkList();
		}

		private void mnuAdd_Click(object sender, System.EventArgs e)
		{
			// A new profile keeps networkid -1; false tells the dialog it is adding a network
			// rather than editing one.
			NetworkForm networkForm = new NetworkForm(this, new NetworkProfile(this), false);
			networkForm.ShowDialog();
			UpdateNetworkList();
		}

		private void mnuEdit_Click(object sender, System.EventArgs e)
		{
			if (multiNetworkListBox.SelectedIndices.Count == 0)
			{
				return;
			}

			NetworkProfile profile = new NetworkProfile(this);
			// The "*" marker is trimmed off before parsing, so "0*" loads network 0.
			profile.paramsFromConfig(int.Parse(multiNetworkListBox.Items[multiNetworkListBox.SelectedIndices[0]].Text.TrimEnd('*')));
			NetworkForm networkForm = new NetworkForm(this, profile, true);
			networkForm.ShowDialog();
			UpdateNetworkList();
		}

		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.multiNetworkListBox = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.lblStatus = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuScan = new System.Windows.Forms.MenuItem();
			this.mnuAdd = new System.Windows.Forms.MenuItem();
			this.mnuEdit = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// multiNetworkListBox
			// 
			this.multiNetworkListBox.Columns.Add(this.columnHeader1);
			this.multiNetworkListBox.Columns.Add(this.columnHeader2);
			this.multiNetworkListBox.Columns.Add(this.columnHeader3);
			this.multiNetworkListBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.multiNetworkListBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.multiNetworkListBox.FullRowSelect = true;
			this.multiNetworkListBox.HideSelection = false;
			this.multiNetworkListBox.MultiSelect = false;
			this.multiNetworkListBox.Name = "multiNetworkListBox";
			this.multiNetworkListBox.TabIndex = 0;
			this.multiNetworkListBox.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Id";
			this.columnHeader1.Width = 30;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Profile";
			this.columnHeader2.Width = 100;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "SSID";
			this.columnHeader3.Width = 100;
			// 
			// lblStatus
			// 
			this.lblStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblStatus.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(240, 32);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.mnuScan);
			this.mainMenu1.MenuItems.Add(this.mnuAdd);
			this.mainMenu1.MenuItems.Add(this.mnuEdit);
			this.mainMenu1.MenuItems.Add(this.mnuExit);
			// 
			// mnuScan
			// 
			this.mnuScan.Text = "Scan";
			this.mnuScan.Click += new System.EventHandler(this.mnuScan_Click);
			// 
			// mnuAdd
			// 
			this.mnuAdd.Text = "Add";
			this.mnuAdd.Click += new System.EventHandler(this.mnuAdd_Click);
			// 
			// mnuEdit
			// 
			this.mnuEdit.Text = "Edit";
			this.mnuEdit.Click += new System.EventHandler(this.mnuEdit_Click);
			// 
			// mnuExit
			// 
			this.mnuExit.Text = "Exit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.multiNetworkListBox);
			this.Controls.Add(this.lblStatus);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.Text = "PELLELIX";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
