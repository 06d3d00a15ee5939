/*
 * Holds the process-wide product identity and answers feature, branding and resource questions
 * from it. LoadProductInfo reads an INI-style .dat file beside the executable, maps the GUID
 * stored there to a MeltazoProductID, and from that sets App.AppID, the current GUID and the
 * supported-software bit flags. SetApplicationVariables must run after a successful load to fill
 * the cached Var* group flags that many predicates read; other predicates test the product ID or a
 * passed hardware ID string directly. All state is static, so every caller sees the result of the
 * last successful load.
 */
using Ctgp;
using System;
using System.IO;
using System.Windows;

namespace Meltazo
{
    public class ProductInfo
    {
        
        #region Enumeration and Definition

        /// <summary>
        /// The product every query answers for. Apollo18 is used when no load has succeeded, and a
        /// failed LoadProductInfo call leaves whatever value was already here.
        /// </summary>
        private static MeltazoProductID MalProductID = MeltazoProductID.Apollo18;

        /// <summary>
        /// Display names picked by GetAppID and stored in App.AppID on a successful load.
        /// GetAppDataFolderName derives a folder name from the chosen one, so changing a string
        /// here also changes that folder name.
        /// </summary>
        private static String MalAppIDMORB = "Meltazo Audio Control Panel";
        private static String MalAppIDSaturn = "Sound Blaster Recon3D PCIe Control Panel";
        private static String MalAppIDSaturnSBX = "Sound Blaster Recon3D PCIe SBX Control Panel";
        private static String MalAppIDMercury = "Sound Blaster Z-Series Control Panel";
        private static String MalAppIDSBReconi = "Sound Blaster Recon3Di Control Panel";
        private static String MalAppIDSBReconiSBX = "Sound Blaster Recon3Di SBX Control Panel";
        private static String MalAppIDMars = "Sound Blaster Audigy Fx Control Panel";
        private static String MalAppIDIronman = "Sound Blaster Recon3D Control Panel";
        private static String MalAppIDIronmanSBX = "Sound Blaster Recon3D SBX Control Panel";
        private static String MalAppIDSW20 = "Sound BlasterAxx Control Panel";
        private static String MalAppIDZeta = "Sound Blaster EVO Control Panel";
        private static String MalAppIDU2 = "Sound Blaster Omni Control Panel";
        private static String MalAppIDUoke = "Sound Blaster R3/A6U Control Panel";
        private static String MalAppIDC4 = "Sound Blaster Play! 2 Control Panel";
        private static String MalAppIDESeries = "Sound Blaster E-Series Control Panel";
        private static String MalAppIDRSeries = "Sound Blaster R-Series Control Panel";
        private static String MalAppIDAce = "Sound Blaster Control Panel";
        private static String MalAppIDU1 = "Sound Blaster X7 Control Panel";
        private static String MalAppIDSBX50 = "Sound Blaster FRee Control Panel";
        private static String MalAppIDVortex = "Sound Blaster JAM Control Panel";
        private static String MalAppIDZxRi = "Sound Blaster ZxRi Control Panel";
        private static String MalAppIDMB5 = "Sound Blaster X-Fi MB5";
        private static String MalAppIDHunterAnalog = "BlasterX Acoustic Engine";
        private static String MalAppIDHunterUSB = "BlasterX USB Acoustic Engine";
        private static String MalAppIDApollo8 = "THX TruStudio Control Panel";
        private static String MalAppIDApollo18 = "THX TruStudio Pro Control Panel";
        private static String MalAppIDApollo28 = "Sound Blaster X-Fi MB 3 Control Panel";
        private static String MalAppIDMeltazo = "Meltazo Audio Control Panel";

        /// <summary>
        /// GUID text of the last successful load, returned as is by GetAppGUID. It stays "" until
        /// LoadProductInfo succeeds.
        /// </summary>
        private static String CurrentAppGUID = "";

        /// <summary>
        /// Bit flags built by SetSupportedSoftwareFlag, and read through GetSupportedSoftwareFlag.
        /// It holds CTSSF_None until a load succeeds.
        /// </summary>
        private static UInt64 SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_None;

        /// <summary>
        /// Group flags cached by SetApplicationVariables from MalProductID. Until that method runs,
        /// each reads as false, so predicates such as IsUSBProduct or SaveHostProfile return false
        /// even after a successful load.
        /// </summary>
        private static bool VarHostBasedProduct = false;
        private static bool VarUSBProduct = false;
        private static bool VarMeltazoCardProduct = false;
        private static bool VarHeadsetProduct = false;
        private static bool VarAdapterCentric = false;
        private static bool VarUIGeneration2 = false;
        private static bool VarUIGeneration3 = false;
        private static bool VarShowXFiBrand = false;
        /// <summary>
        /// Starts true, unlike the other group flags, so SupportWindowsMasterVolumeControl returns
        /// true until SetApplicationVariables runs. After that it is false only for Ace.
        /// </summary>
        private static bool VarShowWindowsMasterVolume = true;

        #endregion

        #region Product Feature Definition

        /// <summary>
        /// Returned by GetLicenseID for HunterAnalog only; every other product gets "".
        /// </summary>
        private const string HALicenseID = "LICENSE_ID_PLACEHOLDER";

        /// <summary>
        /// Hardware ID strings compared with == against the AHardwareID arguments of the predicates
        /// and image lookups below. That comparison is ordinal and case-sensitive, so a caller's ID
        /// must match the letter case shown here exactly.
        /// </summary>
        private const string MalHWIDSW20 = "USB_VID_041E_PID_30C2";
        private const string MalHWIDSW10 = "USB_VID_041E_PID_30C5";
        private const string MalHWIDSW8 = "USB_VID_041E_PID_30C4";
        private const string MalHWIDSW15 = "USB_VID_041E_PID_30C6";
        private const string MalHWIDSW12 = "USB_VID_041E_PID_30C7";
        private const string MalHWIDSilverbolt = "USB_VID_041E_PID_3229";
        private const string MalHWIDZetaWireless = "USB_VID_041E_PID_322A";
        private const string MalHWIDZetaWirelessLite = "USB_VID_041E_PID_3228";
        private const string MalHWIDZetaUSB = "USB_VID_041E_PID_3227";
        private const string MalHWIDU2 = "USB_VID_041E_PID_322C";
        private const string MalHWIDUoke = "USB_VID_041E_PID_322B";
        private const string MalHWIDC4 = "USB_VID_041E_PID_323D";
        private const string MalHWIDU3A = "USB_VID_041E_PID_323B";
        private const string MalHWIDU3B = "USB_VID_041E_PID_323E";
        private const string MalHWIDU3C = "USB_VID_041E_PID_323C";
        private const string MalHWIDUMic = "USB_VID_041E_PID_323F";
        private const string MalHWIDU1 = "USB_VID_041E_PID_323A";
        private const string MalHWIDVortex = "USB_VID_041E_PID_3241";
        private const string MalHWIDMars = "HDAUDIO_VEN_10EC_DEV_0899_SUBSYS_11020041";

        #endregion

        #region Enumeration

        /// <summary>
        /// These are const rather than static fields because LoadProductInfo uses them as switch
        /// case labels, which C# only accepts for compile-time constants. Each is matched against
        /// the text read from the .dat file.
        /// </summary>
        private const string MalAppGUIDMORB = "B5596D00-E342-4957-9FED-74DD5308B433";
        private const string MalAppGUIDSaturn = "53ACE671-9A2A-44B3-A00F-061B5D2F7895";
        private const string MalAppGUIDSaturnSBX = "818682E3-C06D-407B-A420-30D852995962";
        private const string MalAppGUIDMercury = "CE445A55-295B-406C-B311-E61CEA2E270A";
        private const string MalAppGUIDSBReconi = "71D14FC8-1DE4-4AEF-8C3A-5D66C3A6B6CE";
        private const string MalAppGUIDSBReconiSBX = "5EA2C4D8-8CAF-4367-B9ED-29A8E53223BD";
        private const string MalAppGUIDMars = "5D33F534-CD33-42BD-A875-394DE7396FA0";
        private const string MalAppGUIDIronman = "7D98469B-250A-44D0-9B26-CD30A1EEC80B";
        private const string MalAppGUIDIronmanSBX = "E3C8D1FF-9532-45D2-8BBC-689C3680623C";
        private const string MalAppGUIDSW20 = "BCE5E480-6036-4A82-978C-683C764562B8";
        private const string MalAppGUIDZeta = "BB5C7E6E-D2D2-4A6C-9E54-118201456D0C";
        private const string MalAppGUIDU2 = "E7D71418-3AF6-4848-8803-2082AC65E82A";
        private const string MalAppGUIDUoke = "C2576D4A-A62B-452A-A8C8-D735EDA77C17";
        private const string MalAppGUIDC4 = "C4E42121-9F98-4B2F-823B-D3A65CA80972";
        private const string MalAppGUIDESeries = "E9172A92-D19B-4015-A821-02A9619F742F";
        private const string MalAppGUIDRSeries = "2C2011FA-F8ED-459D-BED9-A9FC988343DB";
        private const string MalAppGUIDAce = "A7A0EC67-3448-4500-BA52-C980E2BE6D86";
        private const string MalAppGUIDU1 = "3A56C354-1FCF-4064-B429-B4D59B33F911";
        private const string MalAppGUIDSBX50 = "DE599F96-0004-43DE-9E42-C1CAE20954BF";
        private const string MalAppGUIDVortex = "EF9A00F8-B52A-4CCB-92A6-76F020A923B8";
        private const string MalAppGUIDZxRi = "E1911E91-1876-4AFF-BB37-918E88A39B85";
        private const string MalAppGUIDMB5 = "2C6FE110-DD6B-43fe-B9C0-D0352401FE6F";
        private const string MalAppGUIDHunterAnalog = "69A95BEB-D546-4cf8-BDA4-57C396745987";
        private const string MalAppGUIDHunterUSB = "BB5C7E6E-D2D2-4A6C-9E54-118201456D0C";
        private const string MalAppGUIDApollo8 = "3E430A04-F545-4F3D-BCB4-400F8525FC1D";
        private const string MalAppGUIDApollo18 = "4E6AA291-AB2B-48CC-BDD5-051C7534DDD7";
        private const string MalAppGUIDApollo28 = "DC2544CA-5537-4DF3-8BAD-C4B3A7751698";
        private const string MalAppGUIDMeltazo = "A6FEC909-56E7-42E9-A066-B795CB7D1D3C";

        #endregion

        #region Load Product Dat File

        /// <summary>
        /// Returns true only when the .dat file exists, its GUID entry is non-empty, and that GUID
        /// matches a known constant. On success it sets MalProductID, App.AppID, CurrentAppGUID and
        /// SupportedSoftwareFlag, in that order. It does not call SetApplicationVariables, so
        /// callers must call that next to refresh the group flags.
        /// </summary>
        public static bool LoadProductInfo()
        {
            // The file name follows the running executable. For example, an executable named
            // Foo.exe looks for Foo.dat.
            string DatFilename = Util.GetAppExeNameWithoutExt() + ".dat";
            // The file is resolved against the application's base directory, not the current
            // working directory, so launching from another folder still finds it.
            string DatFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DatFilename);

            if (File.Exists(DatFilePath))
            {
                string Default = "";
                // A missing file key and a blank value both come back as the empty default, so the
                // check below treats them alike.
                string MalAppGUID = Util.GetIniFileString(DatFilePath, "Settings", "6B18CF79-E415-44AF-A908-3641FB1A314E", Default);

                // Empty text skips straight to the false return, leaving all static state
                // untouched.
                if (MalAppGUID != "")
                {
                    // The switch compares the full string exactly, so the file value must match a
                    // constant's letter case and must not carry braces or surrounding spaces. For
                    // example, the MB5 constant contains lowercase letters, and an all-uppercase
                    // copy of it would fall into the default branch.
                    switch (MalAppGUID)
                    {
                        case MalAppGUIDMORB:
                            ProductInfo.MalProductID = MeltazoProductID.MORB;
                            break;
                        case MalAppGUIDSaturn:
                            ProductInfo.MalProductID = MeltazoProductID.Saturn;
                            break;
                        case MalAppGUIDSaturnSBX:
                            ProductInfo.MalProductID = MeltazoProductID.SaturnSBX;
                            break;
                        case MalAppGUIDMercury:
                            ProductInfo.MalProductID = MeltazoProductID.Mercury;
                            break;
                        case MalAppGUIDSBReconi:
                            ProductInfo.MalProductID = MeltazoProductID.SBReconi;
                            break;
                        case MalAppGUIDSBReconiSBX:
                            ProductInfo.MalProductID = MeltazoProductID.SBReconiSBX;
                            break;
                        case MalAppGUIDMars:
                            ProductInfo.MalProductID = MeltazoProductID.Mars;
                            break;
                        case MalAppGUIDIronman:
                            ProductInfo.MalProductID = MeltazoProductID.Ironman;
                            break;
                        case MalAppGUIDIronmanSBX:
                            ProductInfo.MalProductID = MeltazoProductID.IronmanSBX;
                            break;
                        case MalAppGUIDSW20:
                            ProductInfo.MalProductID = MeltazoProductID.SW20;
                            break;
                        case MalAppGUIDU2:
                            ProductInfo.MalProductID = MeltazoProductID.U2;
                            break;
                        case MalAppGUIDUoke:
                            ProductInfo.MalProductID = MeltazoProductID.Uoke;
                            break;
                        case MalAppGUIDC4:
                            ProductInfo.MalProductID = MeltazoProductID.C4;
                            break;
                        case MalAppGUIDESeries:
                            ProductInfo.MalProductID = MeltazoProductID.ESeries;
                            break;
                        case MalAppGUIDRSeries:
                            ProductInfo.MalProductID = MeltazoProductID.RSeries;
                            break;
                        case MalAppGUIDAce:
                            ProductInfo.MalProductID = MeltazoProductID.Ace;
                            break;
                        case MalAppGUIDU1:
                            ProductInfo.MalProductID = MeltazoProductID.U1;
                            break;
                        case MalAppGUIDSBX50:
                            ProductInfo.MalProductID = MeltazoProductID.SBX50;
                            break;
                        case MalAppGUIDVortex:
                            ProductInfo.MalProductID = MeltazoProductID.Vortex;
                            break;
                        case MalAppGUIDZxRi:
                            ProductInfo.MalProductID = MeltazoProductID.ZxRi;
                            break;
                        case MalAppGUIDMB5:
                            ProductInfo.MalProductID = MeltazoProductID.MB5;
                            break;
                        case MalAppGUIDHunterAnalog:
                            ProductInfo.MalProductID = MeltazoProductID.HunterAnalog;
                            break;
                        case MalAppGUIDHunterUSB:
                            ProductInfo.MalProductID = MeltazoProductID.HunterUSB;
                            break;
                        case MalAppGUIDApollo28:
                            ProductInfo.MalProductID = MeltazoProductID.Apollo28;
                            break;
                        case MalAppGUIDApollo18:
                            ProductInfo.MalProductID = MeltazoProductID.Apollo18;
                            break;
                        case MalAppGUIDApollo8:
                            ProductInfo.MalProductID = MeltazoProductID.Apollo8;
                            break;
                        case MalAppGUIDMeltazo:
                            ProductInfo.MalProductID = MeltazoProductID.Meltazo;
                            break;
                        // An unknown GUID returns before App.AppID, CurrentAppGUID or the software
                        // flag are written. MalProductID keeps its previous value, which is the
                        // Apollo18 default on a first call.
                        default:
                            return false;
                    }

                    // This runs after the switch because GetAppID reads the MalProductID just
                    // assigned. Running it earlier would store the name of the previous product.
                    App.AppID = GetAppID();
                    CurrentAppGUID = MalAppGUID;

                    // on init, these variables determine the supported software and what should be enabled on software developement. call SetSupportedSoftwareFlag here after change
                    SetSupportedSoftwareFlag();

                    // A later successful call overwrites all of this state, so the last successful
                    // load wins.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Depends on App.AppID having been set by a successful LoadProductInfo. Only "/" is
        /// replaced, so a name such as "A/B Panel" becomes "A_B Panel", and spaces and other
        /// characters pass through unchanged.
        /// </summary>
        public static String GetAppDataFolderName()
        {
            // Only forward slashes are handled; any other character that a folder name cannot hold
            // is passed through as is.
            return App.AppID.Replace("/", "_");
        }

        public static MeltazoProductID GetMeltazoProductID()
        {
            // Returns the same field the other queries test, so it reflects the last successful
            // load or the Apollo18 default.
            return ProductInfo.MalProductID;
        }

        public static String GetAppGUID()
        {
            return ProductInfo.CurrentAppGUID;
        }

        /// <summary>
        /// Unlike LoadProductInfo, this reads the .dat file again on every call, from the General
        /// section with the SoftwareID key. It returns "" when the file is missing or the key is
        /// absent or blank, and it does not depend on a prior successful load.
        /// </summary>
        public static String GetSoftwareID()
        {
            string DatFilename = Util.GetAppExeNameWithoutExt() + ".dat";
            string DatFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DatFilename);

            if (File.Exists(DatFilePath))
            {
                string Default = "";
                return Util.GetIniFileString(DatFilePath, "General", "SoftwareID", Default);
            }
            return "";
        }

        /// <summary>
        /// Reflects the value computed by SetSupportedSoftwareFlag during the last successful load,
        /// including any MORB bit added there.
        /// </summary>
        public static UInt64 GetSupportedSoftwareFlag()
        {
            return ProductInfo.SupportedSoftwareFlag;
        }

        #endregion

        #region Use Product Dat If Else

        /// <summary>
        /// Recomputes every Var* field from the current MalProductID. It must run after
        /// LoadProductInfo succeeds, and again after any later reload, because the cached flags do
        /// not follow MalProductID on their own.
        /// </summary>
        public static void SetApplicationVariables()
        {
            //
            // here are default software setting
            //

            // product features
            ProductInfo.VarHostBasedProduct = (MalProductID == MeltazoProductID.Apollo8 || MalProductID == MeltazoProductID.Apollo18 || MalProductID == MeltazoProductID.Apollo28 || MalProductID == MeltazoProductID.MB5 || MalProductID == MeltazoProductID.HunterAnalog || MalProductID == MeltazoProductID.HunterUSB);
            // The groups are not exclusive: Zeta and Vortex are both USB and headset, while
            // HunterAnalog and HunterUSB are host-based and headset. Products such as Meltazo and
            // Apollo28 fall outside the USB and card groups.
            ProductInfo.VarUSBProduct = (MalProductID == MeltazoProductID.Ironman ||
                                                MalProductID == MeltazoProductID.IronmanSBX ||
                                                MalProductID == MeltazoProductID.SW20 ||
                                                MalProductID == MeltazoProductID.Zeta ||
                                                MalProductID == MeltazoProductID.U2 ||
                                                MalProductID == MeltazoProductID.Uoke ||
                                                MalProductID == MeltazoProductID.C4 ||
                                                MalProductID == MeltazoProductID.ESeries ||
                                                MalProductID == MeltazoProductID.RSeries ||
                                                MalProductID == MeltazoProductID.Ace ||
                                                MalProductID == MeltazoProductID.U1 ||
                                                MalProductID == MeltazoProductID.SBX50 ||
                                                MalProductID == MeltazoProductID.Vortex);
            // Card group. Mercury, ZxRi and Mars here are also tested by name in several
            // predicates below, so moving a product between groups does not change those
            // name-based checks.
            ProductInfo.VarMeltazoCardProduct = (MalProductID == MeltazoProductID.Mercury ||
                                                MalProductID == MeltazoProductID.ZxRi ||
                                                MalProductID == MeltazoProductID.Saturn ||
                                                MalProductID == MeltazoProductID.SaturnSBX ||
                                                MalProductID == MeltazoProductID.SBReconi ||
                                                MalProductID == MeltazoProductID.SBReconiSBX ||
                                                MalProductID == MeltazoProductID.Mars ||
                                                MalProductID == MeltazoProductID.MORB);
            // Headset group. Each member also belongs to the USB group or the host-based group, as
            // the comment above notes.
            ProductInfo.VarHeadsetProduct = (MalProductID == MeltazoProductID.Zeta ||
                                                MalProductID == MeltazoProductID.Vortex ||
                                                MalProductID == MeltazoProductID.HunterAnalog ||
                                                MalProductID == MeltazoProductID.HunterUSB);
            // Three products from two different groups: Mercury and ZxRi from the card group and
            // RSeries from the USB group.
            ProductInfo.VarAdapterCentric = (MalProductID == MeltazoProductID.Mercury ||
                                                MalProductID == MeltazoProductID.ZxRi ||
                                                MalProductID == MeltazoProductID.RSeries);

            // Any product can become generation 2 through MeltazoUtil.SupportUIGeneration2, in
            // addition to the listed ones. That result is captured once here and is not
            // re-evaluated later.
            ProductInfo.VarUIGeneration2 = (MalProductID == MeltazoProductID.SW20 ||
                                                MalProductID == MeltazoProductID.Zeta ||
                                                MalProductID == MeltazoProductID.Ace ||
                                                MalProductID == MeltazoProductID.SBX50 ||
                                                MalProductID == MeltazoProductID.Vortex ||
                                                MeltazoUtil.SupportUIGeneration2());

            // Products in this list win over generation 2 wherever both are tested, because
            // GetAppTitleLogoStyleName and GetDefaultTheme check generation 3 first.
            ProductInfo.VarUIGeneration3 = (MalProductID == MeltazoProductID.ESeries || MalProductID == MeltazoProductID.RSeries || MalProductID == MeltazoProductID.ZxRi || MalProductID == MeltazoProductID.U1);

            // Written as an exclusion list, so any product not named here, including Meltazo and
            // the Apollo products, shows the brand.
            ProductInfo.VarShowXFiBrand = (MalProductID != MeltazoProductID.Saturn &&
                                                MalProductID != MeltazoProductID.SBReconi &&
                                                MalProductID != MeltazoProductID.Ironman);

            // Ace is the only product that hides the Windows master volume once this method has
            // run.
            ProductInfo.VarShowWindowsMasterVolume = (MalProductID != MeltazoProductID.Ace);
        }

        /// <summary>
        /// True only for the USB and card groups. Host-based products and Meltazo return false.
        /// </summary>
        public static bool IsCreativeProduct()
        {
            return (ProductInfo.VarUSBProduct || ProductInfo.VarMeltazoCardProduct);
        }

        public static bool IsMeltazoCardProduct()
        {
            return ProductInfo.VarMeltazoCardProduct;
        }

        public static bool IsUSBProduct()
        {
            return ProductInfo.VarUSBProduct;
        }

        /// <summary>
        /// Matches exactly three hardware IDs. A null or empty ID matches none of them and returns
        /// false.
        /// </summary>
        public static bool IsU3B20Device(string AHardwareID)
        {
            return (AHardwareID == ProductInfo.MalHWIDU2 ||
                                AHardwareID == ProductInfo.MalHWIDU1 ||
                                AHardwareID == ProductInfo.MalHWIDU3C);
        }

        public static bool IsHeadsetProduct()
        {
            return ProductInfo.VarHeadsetProduct;
        }

        public static bool IsAdapterCentric()
        {
            return ProductInfo.VarAdapterCentric;
        }

        public static bool IsRecordingCentric()
        {
            // Tested by product ID directly, so it works even before SetApplicationVariables runs.
            return (MalProductID == MeltazoProductID.Uoke || MalProductID == MeltazoProductID.RSeries);
        }

        public static bool SupportDualEndpoint()
        {
            // Only Mercury and ZxRi, which are also two of the three adapter-centric products.
            return (MalProductID == MeltazoProductID.Mercury) || (MalProductID == MeltazoProductID.ZxRi);
        }

        /// <summary>
        /// GetSoundCoreCLSID depends on this result, so adding a product here also makes that
        /// method return its class ID for it.
        /// </summary>
        public static bool SupportDriverlessMode()
        {
            return (MalProductID == MeltazoProductID.ESeries ||
                    MalProductID == MeltazoProductID.U1);
        }

        /// <summary>
        /// Reads the cached host-based flag, so it returns false until SetApplicationVariables has
        /// run.
        /// </summary>
        public static bool SaveHostProfile()
        {
            return ProductInfo.VarHostBasedProduct;
        }

        public static bool LoadFactoryProfileByHardwareID()
        {
            return MalProductID == MeltazoProductID.ESeries;
        }

        /// <summary>
        /// Host-based products other than HunterAnalog. For example, Apollo8, Apollo18, Apollo28,
        /// MB5 and HunterUSB get true, while HunterAnalog and every non-host product get false.
        /// </summary>
        public static bool AllowEndpointFollowWindowsDefault()
        {
            return MalProductID != MeltazoProductID.HunterAnalog && ProductInfo.VarHostBasedProduct;
        }

        #endregion

        #region Software Development

        #region Settings from product dat file

        // for UI generation
        public static bool IsUIGeneration2()
        {
            // Captured by SetApplicationVariables, including the MeltazoUtil.SupportUIGeneration2
            // result at that moment.
            return ProductInfo.VarUIGeneration2;
        }

        // for UI generation
        public static bool IsUIGeneration3()
        {
            return ProductInfo.VarUIGeneration3;
        }

        // for profile exe
        public static bool IsProfileUIGeneration2()
        {
            // Tests the product ID directly rather than the cached generation 2 flag. SW20 and Ace
            // count as generation 2 for the main UI but not here.
            return (MalProductID == MeltazoProductID.Zeta || MalProductID == MeltazoProductID.Vortex || MalProductID == MeltazoProductID.SBX50);
        }

        public static bool ShowXFiBrand()
        {
            return ProductInfo.VarShowXFiBrand;
        }

        /// <summary>
        /// Card products always get the mixer page. USB products get it except Ace and SBX50, and
        /// Meltazo gets it explicitly even though it is in neither group.
        /// </summary>
        public static bool SupportMixerPage()
        {
            // For example, Ace and SBX50 are USB products yet get false. Host-based products such
            // as Apollo8 also get false, because they are in neither group and are not Meltazo.
            return (ProductInfo.VarMeltazoCardProduct || (ProductInfo.VarUSBProduct && MalProductID != MeltazoProductID.Ace && MalProductID != MeltazoProductID.SBX50) || (MalProductID == MeltazoProductID.Meltazo));
        }

        public static bool IsMixerControlOverflow(string AHardwareID)
        {
            // Same hardware ID pair that SupportHIDMicrophoneBoost and SupportAppProfileSync test,
            // so changing the pair in one place leaves the other two unchanged.
            return (AHardwareID == ProductInfo.MalHWIDU1 || AHardwareID == ProductInfo.MalHWIDU3C);
        }

        public static bool SupportSoftwareInputMonitoring()
        {
            // Products tested by name. Meltazo is included even though it belongs to no group in
            // SetApplicationVariables.
            return (MalProductID == MeltazoProductID.Mercury ||
                    MalProductID == MeltazoProductID.Saturn ||
                    MalProductID == MeltazoProductID.SaturnSBX ||
                    MalProductID == MeltazoProductID.ZxRi ||
                    MalProductID == MeltazoProductID.Mars ||
                    MalProductID == MeltazoProductID.MORB ||
                    MalProductID == MeltazoProductID.Meltazo);
        }

        public static bool SupportSoftwarePlayStereoMix()
        {
            // Mercury only; LaunchSpeakerCalibrator uses the same single-product test.
            return (MalProductID == MeltazoProductID.Mercury);
        }

        public static bool SupportHIDMicrophoneBoost(string AHardwareID)
        {
            // Same U1 and U3C pair as IsMixerControlOverflow.
            return (AHardwareID == ProductInfo.MalHWIDU1 || AHardwareID == ProductInfo.MalHWIDU3C);
        }

        public static bool SupportEndpointBalanceControl()
        {
            // True for every product except SW20, including before any load succeeds.
            return MalProductID != MeltazoProductID.SW20;
        }

        public static bool SupportMicrophoneBalanceControl()
        {
            // True for every product except Zeta and U2.
            return MalProductID != MeltazoProductID.Zeta &&
                    MalProductID != MeltazoProductID.U2;
        }

        public static bool SupportMicrophoneMuteControl(string AHardwareID)
        {
            // True for every ID other than UMic, so a null, empty or unrecognized ID gets mute
            // control.
            return AHardwareID != ProductInfo.MalHWIDUMic;
        }

        public static bool SupportWindowsMasterVolumeControl()
        {
            // Cached value, so it returns the initial true until SetApplicationVariables runs.
            return ProductInfo.VarShowWindowsMasterVolume;
        }

        #endregion

        #region Settings from vocfgx.exe

        public static bool ShowProductPage()
        {
            // Ace and SBX50 are also the two USB products excluded from SupportMixerPage.
            return (MalProductID != MeltazoProductID.Ace && MalProductID != MeltazoProductID.SBX50);
        }

        public static bool ShowMainWindowTitle()
        {
            // Tied to the cached host-based flag, so it shares SaveHostProfile's behavior and
            // returns false before SetApplicationVariables.
            return ProductInfo.VarHostBasedProduct;
        }

        public static bool ShowNoiseReductionLogo()
        {
            // Product-based only: SW20 or Zeta, whatever hardware ID is attached.
            return (MalProductID == MeltazoProductID.SW20 || MalProductID == MeltazoProductID.Zeta);
        }

        public static System.Windows.Media.ImageSource GetMiniViewLogo()
        {
            // Only Apollo8 and Apollo18 get their own logos. Every other product, Apollo28
            // included, falls to the default image.
            switch (MalProductID)
            {
                case MeltazoProductID.Apollo8:
                    return MeltazoUtil.GetResourceImageBrush("AppLogoTHX");
                case MeltazoProductID.Apollo18:
                    return MeltazoUtil.GetResourceImageBrush("AppLogoTHXPro");
                default:
                    return MeltazoUtil.GetResourceImageBrush("AppLogoSB");
            }
        }

        public static String GetLicenseID()
        {
            // HunterAnalog is the only case; all other products fall through to the empty string
            // below.
            switch (MalProductID)
            {
                case MeltazoProductID.HunterAnalog:
                    return ProductInfo.HALicenseID;
            }

            return "";
        }

        public static String GetNotifyIconFilename()
        {
            // The results are dotted resource-style names rather than file system paths. Mercury,
            // Mars and ZxRi share one icon, and so do the four Saturn and SBReconi variants.
            switch (MalProductID)
            {
                case MeltazoProductID.Mercury:
                case MeltazoProductID.Mars:
                case MeltazoProductID.ZxRi:
                    return "Meltazo.Skins.ProjectIcon.NotifyIcon_SoundBlasterZ.ico";
                case MeltazoProductID.MB5:
                    return "Meltazo.Skins.ProjectIcon.NotifyIcon_MB5.ico";
                case MeltazoProductID.HunterAnalog:
                    return "Meltazo.Skins.ProjectIcon.BlasterX.ico";
                case MeltazoProductID.HunterUSB:
                    return "Meltazo.Skins.ProjectIcon.BlasterX.ico";
                case MeltazoProductID.Saturn:
                case MeltazoProductID.SaturnSBX:
                case MeltazoProductID.SBReconi:
                case MeltazoProductID.SBReconiSBX:
                    return "Meltazo.Skins.ProjectIcon.NotifyIcon_SoundCore.ico";
                case MeltazoProductID.ESeries:
                    return "Meltazo.Skins.ProjectIcon.NotifyIcon_ESeries.ico";
                case MeltazoProductID.RSeries:
                    return "Meltazo.Skins.ProjectIcon.NotifyIcon_RSeries.ico";
                case MeltazoProductID.U1:
                    return "Meltazo.Skins.ProjectIcon.NotifyIcon_U1.ico";
            }
            // Products without a case, such as the Apollo products, Meltazo, the USB headsets and
            // others, get "", so callers must handle an empty name.
            return "";
        }

        public static String GetAppTitleLogoStyleName()
        {
            // Generation 3 is tested first. A product that is both generation 3 and generation 2,
            // for example ZxRi when MeltazoUtil.SupportUIGeneration2 returned true, gets a
            // generation 3 style.
            if (IsUIGeneration3())
            {
                // Among generation 3 products only U1 gets a distinct style; ESeries, RSeries and
                // ZxRi share the other one.
                if (MalProductID == MeltazoProductID.U1)
                {
                    return "ImageStyleTitleLogoSBDigamma";
                }
                else
                {
                    return "ImageStyleTitleLogoSBEpsilon";
                }
            }
            else if (IsUIGeneration2())
            {
                // Every generation 2 product other than SW20 shares one style, including products
                // that became generation 2 only through MeltazoUtil.SupportUIGeneration2.
                switch (MalProductID)
                {
                    case MeltazoProductID.SW20:
                        return "ImageStyleTitleLogoSW20";
                    default:
                        return "ImageStyleTitleLogoSBGamma";
                }
            }

            // Reached by products in neither generation, and by every product before
            // SetApplicationVariables runs, since both cached flags start false.
            return "ImageStyleTitleLogoSB";
        }

        public static String GetDefaultTheme()
        {
            // The checks run in a fixed order and the first match wins: generation 3, then MB5 or
            // HunterAnalog, then HunterUSB, then generation 2, then the named red products, then
            // blue. For example, HunterUSB gets its own theme even if it is also generation 2, and
            // Mercury gets red only when it is not generation 2.
            if (IsUIGeneration3())
            {
                if (MalProductID == MeltazoProductID.U1)
                    return MeltazoUtil.MalThemeDigamma;
                else
                    return MeltazoUtil.MalThemeEpsilon;
            }
            else if (MalProductID == MeltazoProductID.MB5 || MalProductID == MeltazoProductID.HunterAnalog)
                return MeltazoUtil.MalThemeZetaRed;
            else if (MalProductID == MeltazoProductID.HunterUSB)
                return MeltazoUtil.MalThemeEtaX;

            else if (IsUIGeneration2())
                return MeltazoUtil.MalThemeGamma;

            // Only reached when no earlier branch matched, so a listed product that is generation
            // 2 never gets red here.
            switch (MalProductID)
            {
                case MeltazoProductID.Mercury:
                case MeltazoProductID.Mars:
                case MeltazoProductID.U2:
                case MeltazoProductID.Uoke:
                case MeltazoProductID.C4:
                    return MeltazoUtil.MalThemeRed;
            }

            // The fallback, for example for Apollo8, Apollo18, Apollo28 and MORB when they are not
            // generation 2.
            return MeltazoUtil.MalThemeBlue;
        }

        public static bool StartAppWithMiniView()
        {
            // Every product that starts in the mini view can also toggle to it, since
            // CanToggleToMiniView includes both.
            return (MalProductID == MeltazoProductID.Apollo18 || MalProductID == MeltazoProductID.Apollo8);
        }

        /// <summary>
        /// Meltazo may toggle to the mini view but does not start in it, unlike the Apollo pair.
        /// </summary>
        public static bool CanToggleToMiniView()
        {
            return (MalProductID == MeltazoProductID.Apollo18 ||
                    MalProductID == MeltazoProductID.Apollo8 ||
                    MalProductID == MeltazoProductID.Meltazo);
        }

        // control the the native device supported feature

        public static bool SupportEncoder()
        {
            // Name-based list of three card products plus MORB and Meltazo. Other card products
            // such as ZxRi and Mars are not included.
            return (MalProductID == MeltazoProductID.Mercury || MalProductID == MeltazoProductID.Saturn || MalProductID == MeltazoProductID.SaturnSBX || MalProductID == MeltazoProductID.MORB || MalProductID == MeltazoProductID.Meltazo);
        }

        public static bool IncludeXAudioWorkaround()
        {
            // U2 only, tested by product ID rather than hardware ID.
            return (MalProductID == MeltazoProductID.U2);
        }

        public static bool SupportJackSetupDialog()
        {
            // ZxRi is the only card product on this list without "SBReconi" in its name, alongside
            // MORB and Meltazo.
            return (MalProductID == MeltazoProductID.SBReconi ||
                    MalProductID == MeltazoProductID.SBReconiSBX ||
                    MalProductID == MeltazoProductID.ZxRi ||
                    MalProductID == MeltazoProductID.MORB ||
                    MalProductID == MeltazoProductID.Meltazo);
        }

        public static bool LaunchSpeakerCalibrator()
        {
            // Same single-product test as SupportSoftwarePlayStereoMix.
            return (MalProductID == MeltazoProductID.Mercury);
        }

        public static bool SupportSBGamingPage()
        {
            // Apollo28 only, although it is host-based and in no other group.
            return (MalProductID == MeltazoProductID.Apollo28);
        }

        public static bool AllowImportExportProfile()
        {
            // Every non-host-based product, plus MB5 as the only host-based exception. For
            // example, HunterAnalog gets false. Before SetApplicationVariables runs, the cached
            // flag is false, so every product gets true.
            return (!ProductInfo.VarHostBasedProduct || MalProductID == MeltazoProductID.MB5);
        }

        public static bool SupportAppProfile()
        {
            // Uses the cached generation 2 flag, so any generation 2 product, including one
            // promoted by MeltazoUtil.SupportUIGeneration2, loses app profiles, and so does Uoke.
            return (MalProductID != MeltazoProductID.Uoke && !ProductInfo.VarUIGeneration2);
        }

        public static bool SupportAppProfile(string AHardwareID)
        {
            // This overload ignores the product and excludes only the UMic hardware ID, so callers
            // get different answers depending on which overload they use.
            return (AHardwareID != ProductInfo.MalHWIDUMic);
        }

        public static bool SupportAppProfileSync(string AHardwareID)
        {
            // Same U1 and U3C hardware ID pair as IsMixerControlOverflow.
            return (AHardwareID == ProductInfo.MalHWIDU1 || AHardwareID == ProductInfo.MalHWIDU3C);
        }

        public static bool CheckMicTestTurnOffSBX()
        {
            // Tested by product; the AEC check below is tested by hardware ID instead.
            return (MalProductID == MeltazoProductID.Zeta);
        }

        public static bool CheckMicTestTurnOffAEC(string AHardwareID)
        {
            // Two of the three Zeta hardware IDs; the plain wireless ID does not match.
            return ((AHardwareID == ProductInfo.MalHWIDZetaUSB) || (AHardwareID == ProductInfo.MalHWIDZetaWirelessLite));
        }

        // all new product variable list

        public static bool ShowActiveModeLabel()
        {
            // Uoke only; GetProductModeButtonStyle returns a style for the same product.
            return (MalProductID == MeltazoProductID.Uoke);
        }

        public static System.Windows.Style GetProductModeButtonStyle()
        {
            // Only Uoke gets a style; every other product gets null, which callers must handle.
            switch (MalProductID)
            {
                case MeltazoProductID.Uoke:
                    return MeltazoUtil.GetResourceStyle("ModeBigButtonStyle");
                default:
                    return null;
            }   
        }

        public static System.Windows.Media.ImageSource GetProductLogo(string AHardwareID)
        {
            // Logs the hardware ID before the lookup, whatever the outcome.
            Util.PrintDebug("Product Logo: " + AHardwareID);

            // Some products choose a logo by product alone, while U2, ESeries and RSeries also
            // need a matching hardware ID. For example, ESeries with the U3B ID gets the E3 image,
            // and ESeries with any other ID breaks out to null.
            switch (MalProductID)
            {
                case MeltazoProductID.U2:
                    switch (AHardwareID)
                    {
                        case ProductInfo.MalHWIDU2:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductU2");
                    }
                    // U2 with any hardware ID other than the U2 one ends here and returns null.
                    break;
                case MeltazoProductID.Uoke:
                    return MeltazoUtil.GetResourceImageBrush("ImageProductUoke");
                case MeltazoProductID.Mars:
                    return MeltazoUtil.GetResourceImageBrush("ImageProductMars");
                case MeltazoProductID.ESeries:
                    switch (AHardwareID)
                    {
                        case ProductInfo.MalHWIDU3A:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductE1");
                        case ProductInfo.MalHWIDU3B:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductE3");
                        case ProductInfo.MalHWIDU3C:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductE5");
                    }
                    break;
                case MeltazoProductID.RSeries:
                    switch (AHardwareID)
                    {
                        case ProductInfo.MalHWIDUMic:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductR1");
                    }
                    break;
                case MeltazoProductID.C4:
                    return MeltazoUtil.GetResourceImageBrush("ImageProductC4");
                case MeltazoProductID.U1:
                    return MeltazoUtil.GetResourceImageBrush("ImageProductU1");
                case MeltazoProductID.ZxRi:
                    // ZxRi returns null explicitly, which is the same result as the fall-through
                    // below.
                    return null;
            }
            // Every unlisted product, and every unmatched hardware ID, gets no logo.
            return null;
        }

        public static System.Windows.Media.ImageSource GetDeviceLogo(string AHardwareID)
        {
            Util.PrintDebug("Device Logo: " + AHardwareID);

            // Ace, SBX50 and Vortex are decided by product alone, so the hardware ID is not
            // consulted for them.
            if (MalProductID == MeltazoProductID.Ace)
            {
                return MeltazoUtil.GetResourceImageBrush("ImageProductAce");
            }
            else if (MalProductID == MeltazoProductID.SBX50)
            {
                return null;
            }
            else if (MalProductID == MeltazoProductID.Vortex)
            {
                return MeltazoUtil.GetResourceImageBrush("ImageProductVortex");
            }
            else
            {
                // All other products look up the hardware ID. Any product whose device reports one
                // of these IDs gets that device's logo, whatever the loaded product is.
                switch (AHardwareID)
                {
                    case ProductInfo.MalHWIDSW20:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductSW20");
                    case ProductInfo.MalHWIDSW10:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductSW10");
                    case ProductInfo.MalHWIDSW8:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductSW8");
                    case ProductInfo.MalHWIDSW15:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductSW15");
                    case ProductInfo.MalHWIDSW12:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductSW12");
                    case ProductInfo.MalHWIDZetaUSB:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductZetaUSB");
                    case ProductInfo.MalHWIDZetaWirelessLite:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductZetaWirelessLite");
                    case ProductInfo.MalHWIDZetaWireless:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductZetaWireless");
                    case ProductInfo.MalHWIDSilverbolt:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductSilverbolt");
                }
            }

            // Unlisted hardware IDs, including null, produce null.
            return null;
        }

        public static System.Windows.Media.ImageSource GetDeviceImageSource(string AHardwareID)
        {
            // Chooses the image by hardware ID only; the loaded product is not consulted. The list
            // adds Vortex but has no Ace entry.
            switch (AHardwareID)
            {
                case ProductInfo.MalHWIDSW20:
                    return MeltazoUtil.GetResourceImageBrush("ImageSW20");
                case ProductInfo.MalHWIDSW10:
                    return MeltazoUtil.GetResourceImageBrush("ImageSW10");
                case ProductInfo.MalHWIDSW8:
                    return MeltazoUtil.GetResourceImageBrush("ImageSW8");
                case ProductInfo.MalHWIDSW15:
                    return MeltazoUtil.GetResourceImageBrush("ImageSW15");
                case ProductInfo.MalHWIDSW12:
                    return MeltazoUtil.GetResourceImageBrush("ImageSW12");
                case ProductInfo.MalHWIDSilverbolt:
                    return MeltazoUtil.GetResourceImageBrush("ImageSilverbolt");
                case ProductInfo.MalHWIDZetaWireless:
                    return MeltazoUtil.GetResourceImageBrush("ImageZetaWireless");
                case ProductInfo.MalHWIDZetaWirelessLite:
                    return MeltazoUtil.GetResourceImageBrush("ImageZetaWirelessLite");
                case ProductInfo.MalHWIDZetaUSB:
                    return MeltazoUtil.GetResourceImageBrush("ImageZetaUSB");
                case ProductInfo.MalHWIDVortex:
                    return MeltazoUtil.GetResourceImageBrush("ImageVortex");
            }
            // Any other ID, such as the U-series IDs, gets null.
            return null;
        }

        public static string GetSoundCoreCLSID()
        {
            // A non-empty class ID string is returned only when SupportDriverlessMode is true,
            // which means ESeries or U1; every other product gets "".
            if (SupportDriverlessMode()) return "{495E4C24-85ED-4f19-885E-C2D01D7EA26C}";
            else return "";
        }

        public static bool ShowSpeakerHeadphoneToggleOnMainWindow()
        {
            // U1 and ZxRi, both of which are also generation 3 products.
            return (MalProductID == MeltazoProductID.U1) || (MalProductID == MeltazoProductID.ZxRi);
        }

        /// <summary>
        /// These U1-only queries go through GetMeltazoProductID, which returns the same static
        /// field as MalProductID.
        /// </summary>
        public static bool AlwaysShowSpeakerSize()
        {
            // True for U1 only.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.U1)
            {
                return true;
            }
            return false;
        }

        public static bool AlwaysShowOptionalSpeakers()
        {
            // True for U1 only, the same test as AlwaysShowSpeakerSize.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.U1)
            {
                return true;
            }
            return false;
        }

        public static bool SupportDesktopShortcut()
        {
            // Desktop shortcuts are enabled for U1 only; GetShortcutIconFilename gives the icon
            // for that same product.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.U1)
            {
                return true;
            }
            return false;
        }

        public static string GetShortcutIconFilename()
        {
            // Paired with SupportDesktopShortcut: U1 gets a plain file name, and every other
            // product gets "".
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.U1)
            {
                return "X7Profile.ico";
            }
            return "";
        }

        public static bool IsUseSetupWizard()
        {
            // Only U1 uses the setup wizard.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.U1)
            {
                return true;
            }
            return false;
        }

        public static bool IsUsePngForProfileAvatar()
        {
            // The same three products as IsUseUpperCaseForMenuText and IsUseMB5UIBase, so the
            // three behaviors change together only if all three lists are edited.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.MB5 || ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog || ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                return true;
            }
            return false;
        }

        public static bool IsUseUpperCaseForMenuText()
        {
            // Same three-product list as IsUsePngForProfileAvatar.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.MB5 || ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog || ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                return true;
            }
            return false;
        }

        public static bool IsUseMB5UIBase()
        {
            // Same three-product list as IsUsePngForProfileAvatar.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.MB5 || ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog || ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                return true;
            }
            return false;
        }

        public static bool IsSupportSoftwareUpdate()
        {
            // HunterAnalog only, the same single product that receives a license ID from
            // GetLicenseID.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Local function

        /// <summary>
        /// Unlisted products, including Meltazo and any enum value without a case, fall back to the
        /// Meltazo name. That name is the same text as the MORB one.
        /// </summary>
        private static String GetAppID()
        {
            // Called by LoadProductInfo right after MalProductID is set. The result becomes
            // App.AppID, which GetAppDataFolderName then turns into a folder name.
            switch (MalProductID)
            {
                case MeltazoProductID.MORB:
                    return ProductInfo.MalAppIDMORB;
                case MeltazoProductID.Saturn:
                    return ProductInfo.MalAppIDSaturn;
                case MeltazoProductID.SaturnSBX:
                    return ProductInfo.MalAppIDSaturnSBX;
                case MeltazoProductID.Mercury:
                    return ProductInfo.MalAppIDMercury;
                case MeltazoProductID.SBReconi:
                    return ProductInfo.MalAppIDSBReconi;
                case MeltazoProductID.SBReconiSBX:
                    return ProductInfo.MalAppIDSBReconiSBX;
                case MeltazoProductID.Mars:
                    return ProductInfo.MalAppIDMars;
                case MeltazoProductID.ZxRi:
                    return ProductInfo.MalAppIDZxRi;
                case MeltazoProductID.MB5:
                    return ProductInfo.MalAppIDMB5;
                case MeltazoProductID.HunterAnalog:
                    return ProductInfo.MalAppIDHunterAnalog;
                case MeltazoProductID.HunterUSB:
                    return ProductInfo.MalAppIDHunterUSB;
                case MeltazoProductID.Ironman:
                    return ProductInfo.MalAppIDIronman;
                case MeltazoProductID.IronmanSBX:
                    return ProductInfo.MalAppIDIronmanSBX;
                case MeltazoProductID.SW20:
                    return ProductInfo.MalAppIDSW20;
                case MeltazoProductID.Zeta:
                    return ProductInfo.MalAppIDZeta;
                case MeltazoProductID.U2:
                    return ProductInfo.MalAppIDU2;
                case MeltazoProductID.Uoke:
                    return ProductInfo.MalAppIDUoke;
                case MeltazoProductID.C4:
                    return ProductInfo.MalAppIDC4;
                case MeltazoProductID.ESeries:
                    return ProductInfo.MalAppIDESeries;
                case MeltazoProductID.RSeries:
                    return ProductInfo.MalAppIDRSeries;
                case MeltazoProductID.Ace:
                    return ProductInfo.MalAppIDAce;
                case MeltazoProductID.U1:
                    return ProductInfo.MalAppIDU1;
                case MeltazoProductID.SBX50:
                    return ProductInfo.MalAppIDSBX50;
                case MeltazoProductID.Vortex:
                    return ProductInfo.MalAppIDVortex;
                case MeltazoProductID.Apollo8:
                    return ProductInfo.MalAppIDApollo8;
                case MeltazoProductID.Apollo18:
                    return ProductInfo.MalAppIDApollo18;
                case MeltazoProductID.Apollo28:
                    return ProductInfo.MalAppIDApollo28;
            }
            // Reached by Meltazo and by any product without a case above.
            return ProductInfo.MalAppIDMeltazo;
        }

        /// <summary>
        /// Rebuilds the flag from nothing on each call, so a reload that switches products does not
        /// keep bits from the earlier product.
        /// </summary>
        private static void SetSupportedSoftwareFlag()
        {
            // Resetting first means a product that falls into the default branch, or a repeated
            // call, starts from CTSSF_None rather than from the previous bits.
            ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_None;

            // Exactly one base flag is chosen per product, except Meltazo, which takes CTSSF_All.
            switch (GetMeltazoProductID())
            {
                case MeltazoProductID.SBReconi:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DiControlPanel;
                        break;
                    }
                case MeltazoProductID.SBReconiSBX:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DiSBXControlPanel;
                        break;
                    }
                case MeltazoProductID.Saturn:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DPCIeControlPanel;
                        break;
                    }
                case MeltazoProductID.SaturnSBX:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DPCIeSBXControlPanel;
                        break;
                    }
                case MeltazoProductID.Mercury:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBZSeriesControlPanel;
                        break;
                    }
                case MeltazoProductID.Mars:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBAudigyFXControlPanel;
                        break;
                    }
                case MeltazoProductID.MORB:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBMORBControlPanel;
                        break;
                    }
                case MeltazoProductID.Ironman:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DControlPanel;
                        break;
                    }
                case MeltazoProductID.IronmanSBX:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DSBXControlPanel;
                        break;
                    }
                case MeltazoProductID.SW20:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBAxxControlPanel;
                        break;
                    }
                case MeltazoProductID.Zeta:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBZetaSeriesControlPanel;
                        break;
                    }
                case MeltazoProductID.U2:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBU2ControlPanel;
                        break;
                    }
                case MeltazoProductID.Uoke:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBUoKeControlPanel;
                        break;
                    }
                case MeltazoProductID.C4:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBC4ControlPanel;
                        break;
                    }
                case MeltazoProductID.ESeries:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBESeriesControlPanel;
                        break;
                    }
                case MeltazoProductID.RSeries:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRSeriesControlPanel;
                        break;
                    }
                case MeltazoProductID.Ace:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBACESeriesControlPanel;
                        break;
                    }
                case MeltazoProductID.U1:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBX7ControlPanel;
                        break;
                    }
                case MeltazoProductID.SBX50:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBX50ControlPanel;
                        break;
                    }
                case MeltazoProductID.Vortex:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBVortexControlPanel;
                        break;
                    }
                case MeltazoProductID.ZxRi:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBZxRiControlPanel;
                        break;
                    }
                case MeltazoProductID.MB5:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBXFiMB5ControlPanel;
                        break;
                    }
                case MeltazoProductID.HunterAnalog:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBHunterAnalogControlPanel;
                        break;
                    }
                case MeltazoProductID.HunterUSB:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBHunterUSBControlPanel;
                        break;
                    }
                case MeltazoProductID.Apollo28:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBXFiMB3ControlPanel;
                        break;
                    }
                case MeltazoProductID.Apollo18:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_THXTruStudioProControlPanel;
                        break;
                    }
                case MeltazoProductID.Apollo8:
                    {
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_THXTruStudioControlPanel;
                        break;
                    }
                case MeltazoProductID.Meltazo:
                    {
                        // Meltazo gets every flag, so the MORB addition below changes nothing for
                        // it.
                        ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_All;
                        break;
                    }
                default:
                    // Products without a case keep no base bits, so at most the MORB bit added
                    // below can be set.
                    ProductInfo.SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_None;
                    break;
            }

            // This is a bitwise OR on top of the base flag. For example, Mercury then holds both
            // its own control-panel bit and the MORB bit, while a product in the default branch
            // holds only the MORB bit.
            if (MeltazoUtil.AddMeltazoMORBCard())
                ProductInfo.SupportedSoftwareFlag |= CTGetPdtLibrary.CTSSF_SBMORBControlPanel;
        }

        #endregion

        #endregion
    }
}
