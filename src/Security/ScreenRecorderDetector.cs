/*
 * Finds running programs whose process names appear in a fixed, case-insensitive table, reads
 * identity fields from the payload of a JSON Web Token, and reports security incidents as JSON
 * posted to the brand's API endpoint. ScanRunningProcesses returns the first table match it meets,
 * and its friendly name, process name and id can be passed to SendDiscordAlertAsync. Every
 * Send...Async method builds its own detail text and then calls the private
 * DispatchIncidentToEdgeAsync, which holds the one shared HttpClient. The optional StudentInfo
 * from ExtractStudentInfoFromJwt is copied into each report. ShouldThrottleStaffAlert keeps its
 * own process-wide map of last alert times, so a caller can hold back repeat alerts for the same
 * staff member and violation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using BridaNix;

namespace BridaNix.Security
{
    /// <summary>
    /// Static and stateless apart from the throttle map and the shared HttpClient, so every caller
    /// in the process shares both the cooldown history and the outgoing connection settings.
    /// </summary>
    public static class ScreenRecorderDetector
    {
        // Rate-throttling for staff alerts: maps "staffId_violationKey" (lower-cased) -> last alert DateTime (UTC)
        private static readonly ConcurrentDictionary<string, DateTime> _staffAlertThrottle = new();
        /// <summary>
        /// One client is shared by every incident dispatch. The 6-second timeout bounds each POST,
        /// and a timeout surfaces as an exception that DispatchIncidentToEdgeAsync catches and
        /// turns into false.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(6) };

        /// <summary>
        /// Checks if a staff alert should be rate-throttled (default cooldown: 10 minutes per staff/violation pair).
        /// </summary>
        public static bool ShouldThrottleStaffAlert(string staffId, string violationKey, TimeSpan? cooldown = null)
        {
            // A null cooldown falls back to 10 minutes. A zero or negative cooldown can never be
            // larger than the elapsed time, so every call then returns false and records a new
            // timestamp.
            TimeSpan actualCooldown = cooldown ?? TimeSpan.FromMinutes(10);
            // The key joins both parts with an underscore and lower-cases the result, so "S1"/"VM"
            // and "s1"/"vm" share one entry. Different pairs can also land on one key, e.g.
            // "a_b"/"c" and "a"/"b_c" both become "a_b_c".
            string compositeKey = $"{staffId}_{violationKey}".ToLowerInvariant();
            // UTC keeps the elapsed-time check free of local clock shifts such as daylight-saving
            // changes.
            DateTime now = DateTime.UtcNow;

            // No entry means this pair has never alerted in this process, so control falls
            // through, records the time and allows the alert.
            if (_staffAlertThrottle.TryGetValue(compositeKey, out DateTime lastTs))
            {
                // Worked example with the default cooldown: an alert at 12:00 is recorded; a call
                // at 12:05 has 5 minutes elapsed, 5 < 10, so it returns true; a call at 12:11 has
                // 11 minutes elapsed, so it is allowed and stores 12:11.
                if ((now - lastTs) < actualCooldown)
                {
                    // A throttled call returns before the store below, so it does not refresh the
                    // timestamp. The cooldown is therefore counted from the last allowed alert,
                    // not from the last attempt.
                    return true; // Throttled, too soon
                }
            }

            // Record or update timestamp
            _staffAlertThrottle[compositeKey] = now;
            // Reaching here means the caller should send the alert, and the time just stored
            // starts the next cooldown window. The read and the write are separate steps, so two
            // concurrent calls for the same key can both get false.
            return false;
        }

        /// <summary>
        /// Keys are process names without the ".exe" extension, matched case-insensitively because
        /// of the OrdinalIgnoreCase comparer. Values are the display names that end up in the
        /// incident detail text. The collection initializer calls Add for each entry, so a key that
        /// repeats an existing one, ignoring case, throws while the static fields are set up. That
        /// makes the whole class unusable on first access. Some keys contain spaces or dots, and
        /// they only match a process whose name has exactly that form.
        /// </summary>
        public static readonly Dictionary<string, string> ProhibitedRecorders =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {"1stscreenrecorder", "1st Screen Recorder & Video Capture"},
                {"321softscreenvideorecorder", "321Soft Screen Recorder"},
                {"7capture", "7capture"},
                {"8kplayer", "8K Player"},
                {"acethinker screen grabber pro", "Acethinker Screen Recorder Free"},
                {"acethinkeriphonescreenrecorder", "Acethinker iphone screen recorder"},
                {"acethinkerscreengrabberpro", "Acethinker Screen Grabber Pro"},
                {"action", "Action!"},
                {"activepresenter", "active presenter"},
                {"admrecorder", "adma scree"},
                {"adobe-pr-vc", "Adobe Presenter Video Express"},
                {"airecam", "AireCam"},
                {"aiseesoftscreenrecorder", "Aiseesoft screen recorder"},
                {"amazing screen recorder", "Screen Recorder Free"},
                {"amrec", "Axife Mouse Recorder Standerd"},
                {"animatedgifeditor", "Gif Recorder"},
                {"annotatemirrorclient", "Annotate"},
                {"anycap", "AnyCap Screen Recorder"},
                {"anydesk", "AnyDesk"},
                {"anymp4 screen recorder", "AnyMP4 Screen Recorder"},
                {"anymp4screenrecorder", "Any MP4 screen recorder"},
                {"anyvideorecorder", "Any Video Recorder"},
                {"anyvideoredcorder", "Any Video recorder"},
                {"apeaksoftrecorder", "Apeaksoft IOS Screen Recorder"},
                {"apowerrec", "ApowerREC"},
                {"apowersoft screen recorder pro 2", "Apowersoft Screen Recorder Pro"},
                {"apowersoftscreenrecorderpro2", "Apowersoft"},
                {"appnimi", "Appnimi"},
                {"arial sound recorder", "Arial Sound Recorder"},
                {"ashsnap", "ashampoo"},
                {"atube", "aTube Catcher"},
                {"audiorecorderplatinum", "Audio Recorder Platinum"},
                {"autoscreenrecorder", "AutoScreenRecorder"},
                {"autov", "Auto Macro Recorder"},
                {"avcultimate", "Any Video Converter Platinum"},
                {"aviscreen", "AviScreen"},
                {"avsvideoeditor", "AVS Video Editor"},
                {"bandi", "band"},
                {"bbfbx", "FBX free game recorder"},
                {"bdcam", "Bandicam"},
                {"bdcut", "Bandicut free"},
                {"bdfix", "Bandicam Fix"},
                {"bebo", "Bebo"},
                {"blackbox", "Black Box security"},
                {"blazetvrecorder", "blaze Recorder"},
                {"bluestacks", "BlueStacks"},
                {"bomgar", "Bomgar Remote Support"},
                {"brave", "Debut Free Video Screen Recorder"},
                {"brim", "Brim"},
                {"broadcam", "NCH Broadcam Video Streaming Software"},
                {"cameleon", "Cameleon"},
                {"cammask", "Cam Mask"},
                {"camo", "camoRecorder"},
                {"camrecorder", "Camtasia"},
                {"camtasiastudio", "camtsia studio9"},
                {"camtica2", "Camtica"},
                {"capexp", "CaptureExpress"},
                {"capscrrec", "Capturelib Screen Recorder"},
                {"captura.ui", "Captura"},
                {"capture", "Quick Screen Capture"},
                {"capturewiz", "CaptureWizPro Screen Capture"},
                {"ccvideoplayer", "CoffeeCup Video"},
                {"chrispcscreenrec", "Chris PC screen recorder"},
                {"clientoobe", "Splashtop"},
                {"clip-it", "CLIP-it"},
                {"clip2net", "Clip2Net"},
                {"clix recording software", "Clix Screen Recorder For Windows"},
                {"cloudapp", "CloudApp"},
                {"connectwise", "ConnectWise Control"},
                {"contacam", "ContaCam"},
                {"creative cloud", "Adobe Captivate"},
                {"cutescreenrecorder", "Cute Screen Recorder Free Version"},
                {"d3dgear", "D3DGear"},
                {"debut", "Debut Video Capture Software"},
                {"democreator", "Demo Creator"},
                {"desktopactivityrecorder", "Desktop Activity Recorder"},
                {"diagramstudio", "Gadwin PrintScreen"},
                {"dofone", "DoFone"},
                {"doitagain", "Do It Again"},
                {"dualmon", "dualmon"},
                {"dualwallpaper", "ScreenTwin"},
                {"duckcapture", "DuckCapture"},
                {"dvr", "Desktop Video Recorder"},
                {"dxtory", "Dxtory"},
                {"e-screen-recorder", "Eviosoft Screen Recorder"},
                {"easyclicks", "EasyClicks Macros"},
                {"easyvideomaker", "Easy Video Maker"},
                {"ejscreenrecorder", "oRip"},
                {"electarecorder", "eLecta Live Screen Recorder"},
                {"encoder", "Microsoft Expression Encoder"},
                {"escr", "Easyscreen Screen Capture"},
                {"esr", "Esey screen recorder"},
                {"evaer", "Evaer Video Recorder"},
                {"evolveclient", "Evolve"},
                {"eztalks", "ezTalks"},
                {"ezvid", "EzVid"},
                {"fastdesktoprecorder", "Fast Desktop Recorder"},
                {"fastkeys", "Fast Keys"},
                {"ffmpeg", "FFmpeg"},
                {"ffsplit", "FFSPLIT"},
                {"filmora", "filmora"},
                {"flamory", "Flamory"},
                {"flashback recorder", "FlashBack pro 5"},
                {"flashbackrecorder", "FlashBack pro"},
                {"flashmedialiveencoder", "Adobe Flash Media Live Encoder"},
                {"flvrecorder", "Flv Recorder"},
                {"fmr", "Focus MP3 Recorder Pro"},
                {"fonepaw screen recorder", "FonePaw Screen Recorder"},
                {"fonepawrecorder", "Fone  paw IOS Screen Recorder"},
                {"foxarcscreencap", "Fox Arc Screen Capture"},
                {"fraps", "FRAP"},
                {"free screen video recorder", "7thShare Free Screen Video Recorder"},
                {"freecam", "Ispring free cam"},
                {"freecamrecorder", "Free Cam Recorder"},
                {"freerec", "free Hi-Q Recorder"},
                {"freescreencast", "Screencast Capture Lite"},
                {"freescreenrecorder", "free screen recorder"},
                {"freescreentogifrecorder", "Free Screen GItoF Recorder"},
                {"freescreenvideorecorder", "FreeVideo Recorder"},
                {"freeseer", "freeseer"},
                {"freestudiomanager", "DVDVideoSoft Free Studio"},
                {"freeveecoolvideocapture", "Free VeeCool Video Capture"},
                {"frontcam", "Frontcam screen recorder"},
                {"fscapture", "FastStone Capture"},
                {"fsfactory", "ThunderSoft Slideshow Factory"},
                {"fsrecorder", "filmorascrn"},
                {"gamebar", "Xbox GameBar"},
                {"gamecapture", "E.M. Game Capture"},
                {"gamerecorder", "Fast Game Recorder"},
                {"gameshow", "gameshow"},
                {"gecata", "Gecata"},
                {"geforce_experience", "ShadowPlay"},
                {"ghostmouse", "Ghost Mouse"},
                {"gifcam", "GifCam"},
                {"giffingtool", "Giffing Tool"},
                {"goletas.screencapture", "Goletas Screen Capture"},
                {"gomcam", "GOM Cam"},
                {"goplay editor", "GoPlay Editor"},
                {"goplayeditor", "Go Play Editor"},
                {"goplayeditorpro", "GoPlay Editor Pro"},
                {"greenscreenwizardpro9", "Green Screen Wizard"},
                {"greenshot", "GreenShot"},
                {"gregion", "Gregion"},
                {"hdatarecovery", "H-Data Photo Recovery"},
                {"hprsnap8", "HyperSnap"},
                {"icapture", "infallsoft Screen Capture"},
                {"ilos_recorder", "ilos screen recorder"},
                {"ipcviewer", "perfect IP camera viewer"},
                {"iphonerecovery-drfoneforios", "DoFone"},
                {"iscreen", "iScreenior"},
                {"iscreenrecorder", "I screen recorder"},
                {"ispringlauncher", "Ispring Convreter Pro"},
                {"itunesconverter", "Ondesoft iTunes Converter"},
                {"jetscreenshot", "Jet Screenshot"},
                {"jing", "Jing"},
                {"jmrp", "Jaksta Screen Recorder"},
                {"jspy", "JSPY(HACKING TOOL)"},
                {"kahlown", "Kahlown screen spy monitor"},
                {"kazamscreencaster", "Kazam"},
                {"keepass", "KeePass"},
                {"keypose", "key pose"},
                {"kigovideoconverter", "Kigo"},
                {"launcher", "CamVerce Launcher"},
                {"lcam-hd-en-552_setup", "lcam-hd-en-552_setup"},
                {"licecap", "LICECap"},
                {"lightscreen", "Lightscreen"},
                {"lightshot", "Light Shot"},
                {"litecam", "LiteCam HD"},
                {"litemanager", "Lite Manager"},
                {"lmiignition", "LogMeIn"},
                {"loggly", "Loggly"},
                {"loiloscope", "loilo game recorder"},
                {"lonelyscreen", "Lonely Screen"},
                {"loomrecorder", "Loom - Video Recorder"},
                {"looprec", "Lesop Recorder"},
                {"lprecorder", "LP Recorder"},
                {"macrocreator", "Pulover’s Macro Creator lite"},
                {"macrorecorder", "Easy Macro Recorder"},
                {"macrotoolworks", "Macro Toolworks Free"},
                {"madcapmimic", "MadCap Mimic"},
                {"madcapsoftware", "Mad Cap"},
                {"magiccamera", "Magic Camera"},
                {"manycam", "ManyCam"},
                {"mcrecorder_miniclient", "Multi-Camera Recorder"},
                {"mediacenter", "JRiver Media Center"},
                {"mediaportal.deploytool", "Media Portal"},
                {"microvideocapture", "Micro Video Capture"},
                {"mikogo-host", "Mikogo"},
                {"minirecorder", "Mini Screen Recorder"},
                {"mirrorgo", "Wondershare Mirror Go"},
                {"mobizen", "mobizen"},
                {"monosnap", "Monosnap"},
                {"mousekeyboardrecorder", "Mouse and Keyboard Recorder"},
                {"mouserecorder", "Mouse Recorder"},
                {"movivi", "movivi"},
                {"msr recorder", "HP Screen Recorder"},
                {"msrs", "MSRS Recording System"},
                {"mwsnap", "MWSnap pro"},
                {"my screen recorder", "DeskShare Screen Recorder pro"},
                {"my_screen_capture", "My Screen Capture"},
                {"myrecorder", "MyRecorder"},
                {"myscreenrecorder", "My screen recorder"},
                {"myscreenrecorderpro", "My screen recorder pro"},
                {"nanocore", "NANOCORE"},
                {"nembus", "nimbus"},
                {"nemcap", "NemCap"},
                {"nimbus", "Nimbus Screen Video Recorder"},
                {"njrat", "njRAT (HACKING TOOL)"},
                {"nsr", "nepflex screen recorder"},
                {"nvidia share", "Nvidia  Share"},
                {"nvsphelper64", "Nividia PlayShadow"},
                {"nxplayer", "NoMachine"},
                {"obs64", "obs"},
                {"ocam", "Screen Recorder"},
                {"oconsole3", "Surveil Star"},
                {"ocontrol3", "Surveil Star"},
                {"ocpubmgr", "skype"},
                {"ojos", "Cajamarca,s Eye"},
                {"oneclickvideocapture", "OneClick Video Capture"},
                {"optionalfeatures", "Click Recorder"},
                {"oripa screen recorder", "oRipa Screen Recorder Pro"},
                {"parallelsaccess", "Parallels Access"},
                {"pclaw", "play claw"},
                {"pcscreencaptre", "PC screen Captre 2.3"},
                {"pcscreencapture", "Capture a specific part of a screen on PC"},
                {"pdfelement", "Screen OCR"},
                {"pdhandsreenrecorder", "PDhand sreen"},
                {"photodemon", "Photo Demon"},
                {"picpick", "PicPick"},
                {"pixetell", "Pixetell"},
                {"playclaw6", "Play Claw"},
                {"potplayermini", "PotPlayer"},
                {"powerscreencapture", "Power Screen Capture"},
                {"printscreendeluxe", "Print Screen Deluxe"},
                {"profsrecorder", "filmora-scrn_full_pro"},
                {"ptfbpro", "PTFB Pro software"},
                {"ptrecorder", "presentation tube recorder"},
                {"qm", "Quick Macros"},
                {"qqvideo", "MSN Webcam Recorder 2016"},
                {"qrecorder", "QRecorder"},
                {"qsr", "Quick screen recorder"},
                {"qtrace", "qTrace"},
                {"quicktimeplayer", "QuickTimePlayer"},
                {"quollwriter", "Quoll Writer"},
                {"rainlendar2", "Rainlendar Lite"},
                {"readygoscreenrecorder", "readygo"},
                {"record", "recordes"},
                {"recorder", "Free Screen Video Recorder"},
                {"recordersetup91", "3D desktop screen recorder"},
                {"recordit", "Recordit"},
                {"recordmydesktop", "record my desktop"},
                {"replayvideo", "Replay Video Capture"},
                {"s4bscreenrecorder", "Soft4Boot Screen Recorder"},
                {"s4btvrecorder", "Soft4Boost TV Recorder"},
                {"salasildesktop", "Salasil Desktop"},
                {"scapture", "sCapture"},
                {"scnrec", "Screen recorder"},
                {"scrcam", "Screen Cam"},
                {"screen", "Screen Flow-7.3"},
                {"screen recorder", "FonePaw Screen Recorder"},
                {"screen recorder launcher", "Screencast-O-Matic"},
                {"screen recorder to avi", "Screen Recorder to AVI"},
                {"screen2", "screen2"},
                {"screen2avi", "Sreen2AVi"},
                {"screen2swf", "Screen 2 EXE"},
                {"screen2videopro", "VISCOM Screen Recorder"},
                {"screen_recorder", "deskcam screen recorde"},
                {"screen_view", "Screen View!"},
                {"screencam", "Screen Face Cam"},
                {"screencap", "Capture XT Screen Capture"},
                {"screencapture", "Screen Capture"},
                {"screencaptureprint", "Screen Capture + Print"},
                {"screencapturestudio", "MovaviScreenCaptureSetupCPRO"},
                {"screencapturing", "Bytescout Screen Capturing"},
                {"screencast-o-matic", "Screencast"},
                {"screencastify", "Screencastify - Screen Video Recorder"},
                {"screencastmatic", "screen CastMatic"},
                {"screenflow", "Screenflow Screen Capture"},
                {"screengrab", "Screen Grab Pro Delnxe"},
                {"screenhunter7pro", "Screen Hunter pro"},
                {"screenium", "Screenium"},
                {"screenmaster", "ScreenMaster"},
                {"screenpresso", "Screen presso"},
                {"screenrec", "ScreenRec"},
                {"screenrecord", "Aplus Screen Recorder"},
                {"screenrecorder", "movivi"},
                {"screenrecorder.exee", "CyberLink Screen Recorder lite"},
                {"screenrecorder6", "BSRsoft"},
                {"screenrecordergenius", "Screen Recorder Genius"},
                {"screenrecorderlite", "ScreenRecorderLite"},
                {"screenrecorderpro", "UkeySoft Screen Recorder"},
                {"screenrecorderstd", "Screen recorder std"},
                {"screenrecordertoavi", "Screen Recorder AVI"},
                {"screenrecordingsuite", "Screen Recording Suite"},
                {"screenrecordkand", "screen record  kand"},
                {"screenshotcaptor", "Screenshot Captor"},
                {"screensnag", "ScreenSnag 2019"},
                {"screensteps", "ScreenSteps (Formerly Clarify)"},
                {"screentogif", "ScreenToGif"},
                {"screenvcr", "Total screen recorder gold"},
                {"screenvideorecorder", "Free 2X Screen Video Recorder"},
                {"screenvirtuoso", "ScreenVirtuoso PRO"},
                {"screeny4", "Screeny"},
                {"scribe", "Express Scribe Transcription Player"},
                {"scrinter", "Scrinter"},
                {"scrncapture", "Screen capture application"},
                {"scrncord", "Screen Corder"},
                {"scrrpro", "screen recorder pro"},
                {"securitymonitorpro", "Security Monitor Pro"},
                {"sharex", "shareX"},
                {"shoot-your-screen", "Shoot Your Screen"},
                {"shotty", "Shotty"},
                {"showmore", "showmore"},
                {"siglos2", "Siglos Karaoke Player/Recorder"},
                {"simplescreenrecorder", "simple screen recorder"},
                {"skitch", "Skitch"},
                {"skypeapp", "Skype"},
                {"sliq screen capture", "SliQ Screen Capture"},
                {"smartcapture", "SmartCapture"},
                {"smartpixel", "Smartpixel Screen Recorder"},
                {"smm_hypercam", "Hyper Cam"},
                {"smm_hypercam_home", "SolveigMM HyperCam"},
                {"smpcsetup", "Show my PC"},
                {"smrecorder", "smrecorder"},
                {"smrpro", "Super MP3 Recorder Pro"},
                {"smsr", "Spy Monitor Screen Recorder"},
                {"snagit32", "Snagit"},
                {"snagiteditor", "singit"},
                {"snapcrab", "SnapCrab"},
                {"snapit", "SnapIt Screen Capture"},
                {"snapper screen recorder", "Snapper Screen Recorder"},
                {"sonnescreenvideocapture", "Sonne Screen Video Capture"},
                {"soundcapture", "elgato"},
                {"soundrecorder", "soundRecorder"},
                {"soundtapstreaming", "SoundTap Streaming Audio Recorder"},
                {"spm", "SpyriX"},
                {"spx", "SPX instant screen capture"},
                {"spy", "Total Spy"},
                {"spyshelter", "SpyShelter"},
                {"srecorder", "Recorder"},
                {"sscapture", "Super screen capture"},
                {"ssrecorder", "Super screen recorder"},
                {"std", "Gitashare Screen Recorder Std"},
                {"streamdeck", "elgato"},
                {"streamingstarvc", "Streamingstar Video Capture"},
                {"streamlabs obs", "OBS Studio pro"},
                {"stremingvideorecorder6", "Streaming Video Recorder"},
                {"supertintin_skype", "Super Tintin"},
                {"supremo", "Supremo"},
                {"swivel", "Swivel"},
                {"swsragent", "Abra screen recorder"},
                {"takescreen-lite", "TakeScreen Lite"},
                {"taksi", "taksi"},
                {"talkhelperrecorder", "TalkHelper Screen Recorder"},
                {"teamviewer2", "TeamViewer"},
                {"televzr", "Televzr"},
                {"testingrecorder", "screen video recoder flash"},
                {"thundersoft-free-screen-recorder", "Free screen record"},
                {"thundersoft820", "thunder soft screen ecorder"},
                {"timeplayer", "TimePlayer"},
                {"tinytakebymangoapps", "TinyTake"},
                {"tinytakesetup", "Tiny Take v401"},
                {"tipc", "TipCam Recorder"},
                {"tnt", "Cool Screen Capture"},
                {"tntsetup", "TNT Screen Capture"},
                {"totalrecorder", "Total Recorder Video Pro Edition"},
                {"tscreenrecorder", "TScreen Recorder"},
                {"tscreenrecorderpro", "TTXN Screen Recorder"},
                {"tunefabscreenrecorder", "TuneFab Screen Recorder"},
                {"ultravnc", "UltraVNC Screen Recorder"},
                {"umark", "Snap Logger"},
                {"umscreenrecorder", "Screen RecUM order"},
                {"usabilitystudio", "Rylstim Screen Recorder"},
                {"usabilitystudio5", "Usability Studio 5"},
                {"uscreencapture", "UScreenCapture"},
                {"ussm", "Ultra Screen Saver Maker"},
                {"ustreamproducer_1.0", "Ustream Producer"},
                {"uvscreencamera", "UVScreen Camera"},
                {"vcatcher", "VCatcher"},
                {"vcscreen2video", "Screen2Video Screen Recording ActiveX Control"},
                {"vhmulticam", "VH Multi Camera Studio"},
                {"vhplayer", "VH Screen Capture Driver"},
                {"vidblasterx", "VidBlasterX"},
                {"vidcapture", "Vid Capture"},
                {"videoapp", "Magical Screen Recorder"},
                {"videobugrecorderforbasecamp", "Video Bug Recorder for BaseCamp"},
                {"videocap", "Easy Video Capture"},
                {"videocapture", "Freez Screen Video Capture"},
                {"videocapturefactory", "Video Capture Factory"},
                {"videocapturefree", "Webcam Screen Video Capture Free"},
                {"videoclne", "WM recorder"},
                {"videoeditor", "VSDC Free Screen Recorder PRO"},
                {"videomeld", "Video Meld"},
                {"videoproc", "VideoProc"},
                {"videorecorder", "Weeny Free Video Recorder"},
                {"videosolo screen recorder", "VideoSolo Screen Recorder"},
                {"videovelocity", "Video Velocity"},
                {"videw show", "videw show"},
                {"virtualdub", "Virtual Dub"},
                {"visioforge_video_capture_sdk_activex_lite", "VisioForge Video Capture SDK ActiveX Lite"},
                {"viva show", "viva show"},
                {"viva videw show", "viva videw show"},
                {"vmix", "Vmix"},
                {"vsdc free video editor", "VSDC Free Video Editor"},
                {"vspx10download", "Video Studio"},
                {"vtuterecorder", "vTute Recorder"},
                {"wavepad", "Wavepad"},
                {"wcsr", "Webcam"},
                {"webcam", "Multi Webcam Video Recorder"},
                {"webcammax", "Webcam Max"},
                {"webcamrecorder", "Free2X Screen Video Recorder"},
                {"webcamscreenvideocapturefree", "Webcam and Screen Recorder"},
                {"webex", "WebEx"},
                {"webinaria", "Webinaria"},
                {"weblaunchrecorder", "Easy Screencast Recorder"},
                {"wegame", "wegame"},
                {"winscp", "WinSnap"},
                {"winsmoncontrol", "Cenvorox screen recorder"},
                {"wirecast", "Wirecast Play"},
                {"wmencoder", "Windows Media Encoder"},
                {"wmrecorder", "WM recorder"},
                {"wmrstart", "WM Recorder"},
                {"wondershare filmora9", "Screen Recording Video Capture"},
                {"wondersharedrfone", "Wondershare Dr Fone"},
                {"wsrp2015", "Web Stream Recorder Pro"},
                {"x-mirage", "X- Mirage"},
                {"xboxdvr", "Xbox DVR"},
                {"xclock", "Digital Clock Screen Saver"},
                {"xsplit.core", "Xsplit Broadcaster"},
                {"xvidcap", "XVidCap"},
                {"yct", "a tube catcher"},
                {"yourecorder", "YouRecorder"},
                {"zebrascreenrecorder", "Zebra Screen Recorder"},
                {"obs", "OBS Studio"},
                {"obs32", "OBS Studio (32-bit)"},
                {"streamlabs desktop", "Streamlabs Desktop"},
                {"slobs", "Streamlabs OBS"},
                {"rtss", "RivaTuner Statistics Server"},
                {"rtsshooks64", "RivaTuner Statistics Server Hooks"},
                {"medal", "Medal.tv Screen Recorder"},
                {"medalencoder", "Medal.tv Encoder"},
                {"overwolf", "Overwolf Capture Engine"},
                {"overwolfbrowser", "Overwolf Browser Host"},
                {"outplayed", "Outplayed Screen Recorder"},
                {"amdrsserv", "AMD Radeon ReLive Capture Service"},
                {"amdow", "AMD Radeon Overlay"},
                {"radeonsoftware", "AMD Radeon Software Capture"},
                {"flameshot", "Flameshot Screen Capture"},
                {"capcut", "CapCut Video & Screen Recorder"},
                {"steelseriesmoments", "SteelSeries Moments"},
                {"steelseriesgg", "SteelSeries GG"},
                {"loom", "Loom Video Recorder"},
                {"snagit", "Snagit"},
                {"snagit64", "Snagit 64-bit"},
                {"camtasia", "Camtasia Studio"},
                {"teamviewer", "TeamViewer"},
                {"rustdesk", "RustDesk Remote Desktop"},
                {"ultraviewer", "UltraViewer Remote Support"},
                {"parsec", "Parsec Low-Latency Capture"},
                {"parsecd", "Parsec Capture Daemon"},
                {"sunshine", "Sunshine Desktop Streaming Server"},
                {"moonlight", "Moonlight Streaming Client"},
                {"spacedesk", "Spacedesk Virtual Display"},
                {"spacedeskservice", "Spacedesk Virtual Display Service"},
                {"spacedeskviewer", "Spacedesk Virtual Display Viewer"},
                {"deskreen", "Deskreen Screen Streamer"},
                {"duetdisplay", "Duet Display Virtual Screen"},
                {"duetservice", "Duet Display Virtual Display Service"},
                {"tvnserver", "TightVNC Server"},
                {"vncserver", "RealVNC Server"},
                {"winvnc", "WinVNC Server"},
                {"fiddler", "Fiddler Classic / Everywhere Web Debugger"},
                {"fiddlerclassic", "Fiddler Classic Proxy"},
                {"fiddlereverywhere", "Fiddler Everywhere Proxy"},
                {"charles", "Charles Web Debugging Proxy"},
                {"charlesproxy", "Charles Proxy"},
                {"burp", "Burp Suite Security Testing Proxy"},
                {"burpsuite", "Burp Suite Professional / Community"},
                {"burpsuitepro", "Burp Suite Professional"},
                {"burpsuitecommunity", "Burp Suite Community"},
                {"httptoolkit", "HTTP Toolkit Interceptor"},
                {"http toolkit", "HTTP Toolkit"},
                {"wireshark", "Wireshark Network Packet Analyzer"},
                {"tshark", "TShark Terminal Packet Capture"},
                {"dumpcap", "Dumpcap Network Packet Capture"},
                {"proxyman", "Proxyman Native HTTP Debugger"},
                {"mitmproxy", "mitmproxy Interactive TLS Proxy"},
                {"mitmweb", "mitmweb Browser TLS Proxy"},
                {"mitmdump", "mitmdump Command-line Proxy"},
                {"zap", "OWASP Zed Attack Proxy (ZAP)"},
                {"zaproxy", "OWASP ZAP Interceptor"},
                {"reqable", "Reqable Advanced API Debugger"},
                {"proxifier", "Proxifier Network Tunnel & Redirector"},
                {"whistle", "Whistle Cross-Platform Web Debugger"},
                {"packetmon", "Windows Packet Monitor (pktmon)"},
                {"pktmon", "Windows Packet Monitor (pktmon)"},
                {"networkminer", "NetworkMiner Network Forensics Tool"},
                {"echoapi", "EchoAPI Interceptor"},
                {"apifox", "Apifox Network Interceptor"},
                {"procdump", "Microsoft Sysinternals ProcDump"},
                {"procdump64", "Microsoft Sysinternals ProcDump64"},
                {"procdump64a", "Microsoft Sysinternals ProcDump64a"},
                {"processhacker", "Process Hacker Memory Tool"},
                {"processhacker2", "Process Hacker 2 Memory Tool"},
                {"processhacker3", "Process Hacker 3 Memory Tool"},
                {"systeminformer", "System Informer Memory Inspection"},
                {"systeminformer3", "System Informer Memory Inspection"},
                {"cheatengine-x86_64", "Cheat Engine 64-bit Memory Editor"},
                {"cheatengine-i386", "Cheat Engine 32-bit Memory Editor"},
                {"cheatengine", "Cheat Engine Memory Scanner"},
                {"cheatengine-x86_64-sse4-avx2", "Cheat Engine AVX2 Memory Scanner"},
                {"x64dbg", "x64dbg Native Debugger"},
                {"x32dbg", "x32dbg Native Debugger"},
                {"x96dbg", "x96dbg Debugger Launcher"},
                {"x64_dbg", "x64dbg Native Debugger"},
                {"x32_dbg", "x32dbg Native Debugger"},
                {"windbg", "Microsoft WinDbg Debugger"},
                {"windbgx", "Microsoft WinDbg Next Generation"},
                {"cdb", "Microsoft Console Debugger (CDB)"},
                {"kd", "Microsoft Kernel Debugger (KD)"},
                {"ida", "IDA Pro Disassembler & Debugger"},
                {"ida64", "IDA Pro 64-bit Interactive Disassembler"},
                {"idag", "IDA Pro GUI"},
                {"idag64", "IDA Pro 64-bit GUI"},
                {"idaw", "IDA Pro Interactive Disassembler"},
                {"idaw64", "IDA Pro 64-bit Interactive Disassembler"},
                {"idaq", "IDA Pro Disassembler"},
                {"idaq64", "IDA Pro 64-bit Disassembler"},
                {"ghidra", "NSA Ghidra Software Reverse Engineering"},
                {"ghidrarun", "NSA Ghidra Launcher"},
                {"scylla", "Scylla Memory Dumper & Import Reconstructor"},
                {"scylla_x64", "Scylla 64-bit Memory Dumper"},
                {"scylla_x86", "Scylla 32-bit Memory Dumper"},
                {"scyllahide", "ScyllaHide Anti-Anti-Debug Hook"},
                {"dnspy", "dnSpy .NET Decompiler & Assembly Debugger"},
                {"dnspy-x86", "dnSpy 32-bit Assembly Debugger"},
                {"ilspy", "ILSpy .NET Decompiler"},
                {"dotpeek", "JetBrains dotPeek Decompiler"},
                {"ollydbg", "OllyDbg 32-bit Assembler Level Debugger"},
                {"immunitydebugger", "Immunity Debugger"},
                {"megadumper", "MegaDumper .NET Process Memory Dumper"},
                {"extremedumper", "ExtremeDumper Process Memory Dumper"},
                {"hollowshunter", "HollowsHunter Memory Scanner"},
                {"pe-sieve", "PE-sieve In-Memory Module Scanner"},
                {"procexp", "Sysinternals Process Explorer"},
                {"procexp64", "Sysinternals Process Explorer 64"},
                {"procmon", "Sysinternals Process Monitor"},
                {"procmon64", "Sysinternals Process Monitor 64"},
                {"apimonitor", "API Monitor System Call Sniffer"},
                {"apimonitor-x86", "API Monitor 32-bit Sniffer"},
                {"apimonitor-x64", "API Monitor 64-bit Sniffer"},
                {"spyxx", "Microsoft Visual Studio Spy++"},
                {"spyxx_amd64", "Microsoft Visual Studio Spy++ 64"},
                {"die", "Detect It Easy PE Analyzer"},
                {"diec", "Detect It Easy CLI"},
                {"pe-bear", "PE-bear PE Structural Analyzer"},
                {"cff explorer", "CFF Explorer PE Header Editor"},
                {"hxd", "HxD Hex Editor & RAM Memory Reader"},
                {"hxd64", "HxD 64-bit Hex Editor & RAM Reader"},
                {"hxd32", "HxD 32-bit Hex Editor & RAM Reader"},
                {"reclass.net", "ReClass.NET Memory Structural Reverse Engineering"},
                {"reclass", "ReClass Memory Struct Editor"},
                {"xenos", "Xenos DLL Injector"},
                {"xenos64", "Xenos 64-bit DLL Injector"},
                {"extremeinjector", "Extreme Injector"},
                {"dwmshield", "DWM Shield Affinity Bypass"},
                {"windowcapturehider", "Window Capture Hider"}
            };

        /// <summary>
        /// Returns a tuple whose found flag tells the caller whether the other three values mean
        /// anything. Only the first matching process in enumeration order is reported, even when
        /// several listed programs are running.
        /// </summary>
        public static (bool found, string friendlyName, string processName, int pid) ScanRunningProcesses()
        {
            // The outer try covers failures of the process enumeration itself. Those are logged
            // and end in the not-found result.
            try
            {
                // Takes a snapshot of the processes at this moment. A program that starts after
                // this call is only seen on a later scan.
                Process[] processes = Process.GetProcesses();
                // Every process is checked in the order the snapshot returns them. The loop stops
                // at the first hit, so the order decides which program is reported when more than
                // one matches.
                foreach (Process p in processes)
                {
                    // Failures for a single process, for example one that exited after the
                    // snapshot was taken, are swallowed by the empty catch below so the scan moves
                    // on to the next process.
                    try
                    {
                        // Process names normally come without a file extension. The steps below
                        // still cope with names that arrive padded or with ".exe".
                        string name = p.ProcessName;
                        // Blank names cannot match any key and are skipped.
                        if (string.IsNullOrWhiteSpace(name)) continue;
                        
                        // Normalize process name
                        string normalizedName = name.Trim();
                        // The suffix check ignores case, so "OBS64.EXE" is also shortened.
                        if (normalizedName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                        {
                            // Drops exactly four characters, the length of ".exe". For example
                            // "obs64.exe" becomes "obs64", which then matches the "obs64" key.
                            normalizedName = normalizedName.Substring(0, normalizedName.Length - 4);
                        }

                        // The lookup uses the table's case-insensitive comparer, so "OBS64" finds
                        // the "obs64" entry with no lower-casing step here.
                        if (ProhibitedRecorders.TryGetValue(normalizedName, out string? friendlyName))
                        {
                            // The returned name is the normalized one, without the extension.
                            // Callers such as SendDiscordAlertAsync add ".exe" back when they
                            // build text.
                            return (true, friendlyName, normalizedName, p.Id);
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The scan then reports not-found rather
                // than letting the error escape to the caller.
                Program.Log($"Process scan error: {ex.Message}");
            }
            // Not-found is signalled by false, two empty strings and a pid of 0.
            return (false, string.Empty, string.Empty, 0);
        }

        /// <summary>
        /// Decodes only the payload segment and reads identity fields from it. The signature
        /// segment is not inspected. Returns null for empty input, a token with fewer than two
        /// dot-separated parts, or any decoding or parsing failure.
        /// </summary>
        public static StudentInfo? ExtractStudentInfoFromJwt(string? rawJwt)
        {
            // Null, empty and whitespace-only tokens return null without logging.
            if (string.IsNullOrWhiteSpace(rawJwt)) return null;
            // Everything below sits inside the try, so a bad base64 payload, invalid UTF-8 JSON or
            // a field of an unexpected type ends in the catch, which logs and returns null.
            try
            {
                // Strip surrounding quotes and spaces if any
                rawJwt = rawJwt.Trim('"', ' ', '\'');

                // A JWT has the form header.payload.signature. Index 1 is the payload, so at least
                // two parts are needed; a third part is not required.
                string[] parts = rawJwt.Split('.');
                // A token with no dot yields one part and is rejected here before the payload is
                // indexed.
                if (parts.Length < 2) return null;

                // JWT segments use the URL-safe base64 alphabet. Mapping '-' to '+' and '_' to '/'
                // turns it back into the standard alphabet that Convert.FromBase64String expects.
                string payloadB64 = parts[1]
                    .Replace('-', '+')
                    .Replace('_', '/');

                // JWT segments drop their '=' padding, and the standard decoder needs a length
                // that is a multiple of 4. A length that is already a multiple of 4 needs nothing.
                // A remainder of 1 is never valid base64, so the decode below throws and the
                // method returns null.
                switch (payloadB64.Length % 4)
                {
                    // Example: a 22-character payload has 22 % 4 = 2, so two '=' are added to make
                    // 24 characters.
                    case 2: payloadB64 += "=="; break;
                    // Example: a 23-character payload has 23 % 4 = 3, so one '=' is added to make
                    // 24 characters.
                    case 3: payloadB64 += "="; break;
                }

                // Throws FormatException on characters outside the base64 alphabet or a bad
                // length; the catch below handles both.
                byte[] payloadBytes = Convert.FromBase64String(payloadB64);
                // The decoded bytes are read as UTF-8 JSON text, the encoding JWT payloads use.
                var payloadJson = Encoding.UTF8.GetString(payloadBytes);

                using JsonDocument doc = JsonDocument.Parse(payloadJson);
                // JsonDocument.Parse throws if the payload is not JSON. If the root is not an
                // object, the first TryGetProperty call throws instead, so the method returns null
                // in that case too.
                var root = doc.RootElement;

                // Each field starts as null, so a claim missing from the payload simply stays null
                // in the result.
                string? id = null;
                // Property names are matched exactly, including case, so "ID" or "Id" would not be
                // found.
                if (root.TryGetProperty("id", out var idEl))
                {
                    // ToString is used rather than GetString so that a numeric id also works. A
                    // payload id of 42 gives "42", and a string id gives its text without quotes.
                    id = idEl.ToString();
                }

                string? fullName = null;
                // The name, email and device fields use GetString, which only accepts JSON strings
                // or null. A number in any of them throws, and the whole token is rejected with
                // null.
                if (root.TryGetProperty("full_name", out var nameEl))
                {
                    fullName = nameEl.GetString();
                }

                string? email = null;
                // Same rule as the name field: a JSON null gives null, and a non-string value
                // makes the method return null.
                if (root.TryGetProperty("email", out var emailEl))
                {
                    email = emailEl.GetString();
                }

                string? deviceId = null;
                // This device id is read before DispatchIncidentToEdgeAsync looks for one; if it
                // is blank there, the hardware id is used instead.
                if (root.TryGetProperty("device_id", out var deviceEl))
                {
                    deviceId = deviceEl.GetString();
                }

                // Privilege defaults to 0 when the claim is absent or cannot be read as a whole
                // number.
                int privilege = 0;
                if (root.TryGetProperty("privilege_level", out var privEl))
                {
                    // Accepts a JSON number that fits in Int32, e.g. 2. A fractional value such as
                    // 2.5 or an out-of-range number fails TryGetInt32 and, not being a string,
                    // leaves privilege at 0.
                    if (privEl.ValueKind == JsonValueKind.Number && privEl.TryGetInt32(out int priv))
                    {
                        privilege = priv;
                    }
                    else if (privEl.ValueKind == JsonValueKind.String && int.TryParse(privEl.GetString(), out int parsedPriv))
                    {
                        // Reached for a quoted number such as "3", which becomes 3. A non-numeric
                        // string such as "admin" fails TryParse and leaves privilege at 0.
                        privilege = parsedPriv;
                    }
                }

                // The arguments are passed in order: id, name, email, device id, privilege level.
                return new StudentInfo(id, fullName, email, deviceId, privilege);
            }
            catch (Exception ex)
            {
                // The log line holds only the exception message, not the token, and the caller
                // gets the same null as for an empty token.
                Program.Log($"Failed to parse student JWT: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Builds one JSON incident document and posts it to BrandIdentity.ApiEndpoint followed by
        /// "/api/security/incident". Returns true only for a 2xx response. It never throws: any
        /// failure while building or sending is logged and returns false.
        /// </summary>
        private static async Task<bool> DispatchIncidentToEdgeAsync(string violationType, string violationDetail, StudentInfo? student)
        {
            try
            {
                // The device id from the token is preferred. A null student or a null device id
                // both give an empty string, which triggers the fallback below.
                string deviceId = student?.DeviceId ?? "";
                if (string.IsNullOrWhiteSpace(deviceId))
                {
                    // The hardware id is only a fallback. If that lookup throws, the error is
                    // ignored and the device id stays as it was, so the report is still sent.
                    try { deviceId = HardwareFingerprint.GetHardwareId(); } catch { }
                }

                // The writer's output collects in this stream, and its bytes are read once the
                // writer has been disposed.
                using var ms = new MemoryStream();
                // Disposing the writer at the end of this block flushes its buffered output into
                // the stream. Reading the stream before that point could give an incomplete or
                // empty payload.
                using (var writer = new Utf8JsonWriter(ms))
                {
                    writer.WriteStartObject();
                    // Null inputs are written as empty strings, so every string field in the
                    // payload is present and never JSON null.
                    writer.WriteString("violation_type", violationType ?? string.Empty);
                    writer.WriteString("violation_detail", violationDetail ?? string.Empty);
                    writer.WriteString("device_id", deviceId ?? string.Empty);
                    // The device name joins the machine name and the signed-in user name, e.g.
                    // "PC01 (alice)".
                    writer.WriteString("device_name", Environment.MachineName + " (" + Environment.UserName + ")");
                    writer.WriteString("os", "Windows (" + Environment.OSVersion.VersionString + ")");
                    // The "o" format gives an ISO 8601 UTC timestamp with fractional seconds and a
                    // trailing Z, e.g. "2000-01-01T00:00:00.0000000Z" in shape.
                    writer.WriteString("client_timestamp", DateTime.UtcNow.ToString("o"));
                    // The brand check is an exact, case-sensitive string comparison. Only
                    // "allinone" maps to "AIO", and every other value, including null, maps to
                    // "AZ".
                    writer.WriteString("tenant", BrandIdentity.ActiveBrandId == "allinone" ? "AIO" : "AZ");
                    writer.WriteString("brand", BrandIdentity.DisplayName);

                    // With a student, only id, name and email go into the nested object. Device id
                    // is sent in the top-level field above, and privilege is not sent.
                    if (student != null)
                    {
                        writer.WriteStartObject("student_info");
                        writer.WriteString("id", student.Id ?? string.Empty);
                        writer.WriteString("full_name", student.FullName ?? string.Empty);
                        writer.WriteString("email", student.Email ?? string.Empty);
                        writer.WriteEndObject();
                    }
                    else
                    {
                        // Writing an explicit null keeps the "student_info" key present in every
                        // payload, so the receiving side can tell a missing student from a missing
                        // field.
                        writer.WriteNull("student_info");
                    }

                    // Closes the root object. Every WriteStartObject above has a matching
                    // WriteEndObject, which the writer requires before it is flushed.
                    writer.WriteEndObject();
                }
                // ToArray copies the stream's whole contents, so the JSON is complete here because
                // the writer was already disposed.
                string jsonPayload = Encoding.UTF8.GetString(ms.ToArray());

                // The content is sent with a media type of application/json and UTF-8 encoding.
                using var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                // The path is appended directly, so ApiEndpoint is expected to have no trailing
                // slash; with one, the URL would contain "//".
                string endpoint = BrandIdentity.ApiEndpoint + "/api/security/incident";
                
                Program.Log($"Dispatching security incident to edge gateway: {violationType}");
                // Any HTTP status comes back as a response without throwing. Only network errors
                // or the client's 6-second timeout throw, and the catch below handles them.
                var response = await _httpClient.PostAsync(endpoint, content);
                
                // The numeric status is logged for every response, success or not, before the
                // result is decided.
                Program.Log($"Edge gateway incident response: HTTP {(int)response.StatusCode}");
                // Any 2xx status counts as delivered. Redirect, client error and server error
                // statuses return false without an exception.
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                // Failed delivery is logged and returned as false, and it is not retried here.
                Program.Log($"Failed to dispatch security incident to edge gateway: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Formats a detail text for a process found by ScanRunningProcesses and sends it as an
        /// incident whose type includes the friendly name. The method only reports; the action line
        /// is part of the message text.
        /// </summary>
        public static async Task<bool> SendDiscordAlertAsync(string friendlyName, string processName, int pid, StudentInfo? student)
        {
            // The process name is expected without an extension, as ScanRunningProcesses returns
            // it, because ".exe" is added here. For example "obs64" and 1234 give "Prohibited
            // Process: obs64.exe (PID: 1234)".
            string detail = $"Prohibited Process: {processName}.exe (PID: {pid})\n" +
                            $"Friendly Name: {friendlyName}\n" +
                            $"Action: Session Terminated Immediately";
            // The incident type embeds the friendly name, e.g. "Prohibited Tool (OBS Studio)", so
            // each listed program appears as a separate type in the report.
            return await DispatchIncidentToEdgeAsync("Prohibited Tool (" + friendlyName + ")", detail, student);
        }

        /// <summary>
        /// Reports a memory dump file by its path under a fixed incident type. The wording of the
        /// action line is sent as text only and is not carried out by this method.
        /// </summary>
        public static async Task<bool> SendMemoryDumpDiscordAlertAsync(string dumpFilePath, StudentInfo? student)
        {
            // The path is inserted as given, so whatever form the caller passes, relative or
            // absolute, is what the report shows.
            string detail = $"Target Dump File: {dumpFilePath}\n" +
                            $"Action: Dump Shredded & Session Terminated Immediately";
            return await DispatchIncidentToEdgeAsync("Unauthorized Process Memory Dump", detail, student);
        }

        /// <summary>
        /// Reports a sandbox detection under a fixed incident type, with the caller's technical
        /// details as the detection vector.
        /// </summary>
        public static async Task<bool> SendSandboxDiscordAlertAsync(string technicalDetails, StudentInfo? student)
        {
            string detail = $"Detection Vector: {technicalDetails}\n" +
                            $"Action: Session Terminated Immediately";
            return await DispatchIncidentToEdgeAsync("Isolated Sandbox Container", detail, student);
        }

        /// <summary>
        /// Reports a virtual machine detection. The action line differs for privileged staff, but
        /// the incident is sent in both cases.
        /// </summary>
        public static async Task<bool> SendVirtualMachineDiscordAlertAsync(string vmDetails, StudentInfo? student)
        {
            // A null student is treated as not privileged, so the terminated wording is used. The
            // IsPrivilegedStaff rule is defined on StudentInfo, not here.
            string actionText = (student != null && student.IsPrivilegedStaff)
                ? "Session Permitted (Privileged Educator / Staff Telemetry)"
                : "Session Terminated Immediately";

            // The detail has two lines: the caller's VM details, then the action text chosen
            // above.
            string detail = $"Detection Vector: {vmDetails}\n" +
                            $"Action: {actionText}";
            return await DispatchIncidentToEdgeAsync("Virtual Machine Environment", detail, student);
        }

        /// <summary>
        /// Reports the window's current display-affinity value next to the expected value written
        /// in the text, under a fixed incident type.
        /// </summary>
        public static async Task<bool> SendAffinityTamperDiscordAlertAsync(uint currentAffinity, StudentInfo? student)
        {
            // X8 formats the value as eight uppercase hex digits with leading zeros, so 0 becomes
            // "0x00000000" and 255 becomes "0x000000FF", which makes it easy to compare with the
            // expected line.
            string detail = $"Current Affinity: 0x{currentAffinity:X8}\n" +
                            $"Expected: 0x00000011 (WDA_EXCLUDEFROMCAPTURE)\n" +
                            $"Detection: In-process display affinity reset / DLL injection bypass\n" +
                            $"Action: Session Terminated Immediately";
            // As with the other Send methods, the bool result only says whether the backend
            // accepted the report with a 2xx status.
            return await DispatchIncidentToEdgeAsync("Display Affinity Tampering (Capture Bypass)", detail, student);
        }
    }
}
