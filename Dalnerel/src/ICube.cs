/*
 * Declares the native camera driver interface for managed code: layout structs, numeric constants
 * for status codes, modes and register IDs, and static extern entry points into ICubeSDK64.dll.
 * The class holds no state of its own. Every per-camera call takes an nCamIndex, and the driver
 * keeps whatever state belongs to that index. The structs use C#'s default sequential layout, so
 * their field order and field types are what the native code reads. Strings and StringBuilders go
 * through the default DllImport character set, which is ANSI.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Dalnerel
{
    #region ICube

    /// <summary>
    /// Thin P/Invoke layer over the native camera driver. Most calls return an int status:
    /// IC_SUCCESS (0), IC_ERROR (1), or one of the negative IC_* codes below. Callers should check
    /// the result instead of assuming success.
    /// </summary>
    internal class ICube
    {
        /// <summary>
        /// Rectangle in left/top/right/bottom order. It is passed by value to
        /// ICubeSDK_SetDisplayMode, so the field order must match the native layout.
        /// </summary>
        public struct DISP_PROPERTY
        {
            /// <summary>
            /// Passed by value, so the native side gets a copy and any change it makes never
            /// reaches the caller.
            /// </summary>
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Range description filled in by ICubeSDK_GetCamParameterRange. The b* fields are int
        /// flags (0 or nonzero), not .NET bool, so the struct keeps the native size.
        /// </summary>
        public struct PARAM_PROPERTY
        {
            public int bEnabled;
            public int bAuto;
            public int bOnePush;
            /// <summary>
            /// Unsigned, the same type as the Value of Set/GetCamParameter, so a range and a
            /// setting compare without conversion.
            /// </summary>
            public uint nDef;
            public uint nMin;
            public uint nMax;
        }

        /// <summary>
        /// Float counterpart of PARAM_PROPERTY, used only for the exposure range.
        /// </summary>
        public struct PARAM_PROPERTY_f
        {
            public int bEnabled;
            public int bAuto;
            public int bOnePush;
            /// <summary>
            /// Float, matching SetExposure and GetExposure, so the exposure bounds carry fractional
            /// values that the uint ranges cannot.
            /// </summary>
            public float nDef;
            public float nMin;
            public float nMax;
        }

        /// <summary>
        /// Passed by ref to Set/GetResolution, so the field order is part of the native contract.
        /// </summary>
        public struct ROI_PROPERTY
        {
            /// <summary>
            /// Signed ints, unlike PARAM_PROPERTY's uint limits. bEnabled is again an int flag.
            /// </summary>
            public int bEnabled;
            public int nXRes;
            public int nYRes;
            public int nXPos;
            public int nYPos;
        }

        /// <summary>
        /// Filled by ICubeSDK_GetResolutionRange through a ref parameter, giving X and Y bounds
        /// next to the ROI_PROPERTY values used by SetResolution.
        /// </summary>
        public struct ROI_RANGE_PROPERTY
        {
            public int nXMin;
            public int nXMax;
            public int nYMin;
            public int nYMax;
        }

        /// <summary>
        /// The DllImport attributes below repeat this name as a literal. Changing this constant
        /// does not redirect them.
        /// </summary>
        public const string DLL_NAME = "ICubeSDK64.dll";
        public const int IC_SUCCESS = 0;
        public const int IC_ERROR = 1;
        /// <summary>
        /// The specific failures count down from -1 to -25 without gaps, so a name table can be
        /// indexed by the negated code minus one.
        /// </summary>
        public const int IC_IF_NOT_OPEN = -1;
        public const int IC_WRONG_PARAM = -2;
        public const int IC_OUT_OF_MEMORY = -3;
        public const int IC_ALREADY_DONE = -4;
        public const int IC_WRONG_CLOCK_VAL = -5;
        public const int IC_COM_LIB_INIT = -6;
        public const int IC_NOT_IF_STARTED = -7;
        public const int IC_WRONG_ROI_ID = -8;
        public const int IC_IF_NOT_ENABLED = -9;
        public const int IC_COLOR_CAM_ONLY = -10;
        public const int IC_DRIVER_VERSION = -11;
        public const int IC_D3D_INIT = -12;
        public const int IC_BAD_POINTER = -13;
        public const int IC_ERROR_FILE_SIZE = -14;
        public const int IC_RECONNECTION_ACTIVE = -15;
        public const int IC_USB_REQUEST_FAIL = -16;
        public const int IC_RESOURCE_IN_USE = -17;
        public const int IC_DEVICE_GONE = -18;
        public const int IC_DLL_MISMATCH = -19;
        public const int IC_WRONG_FW_VERSION = -20;
        public const int IC_NO_RGB_CALLBACK = -21;
        public const int IC_NO_USB30_CAMERA = -22;
        public const int IC_ERR_FIX_RELATION = -23;
        public const int IC_CRC_CONFIG_DATA = -24;
        public const int IC_CONFIG_DATA = -25;
        /// <summary>
        /// Values passed to SetMode and read by GetMode and GetModeList. They are not sorted by
        /// size: MODE_1920x1200 is 10, after MODE_3840x2748 at 9.
        /// </summary>
        public const int MODE_320x240 = 0;
        public const int MODE_640x480 = 1;
        public const int MODE_752x480 = 2;
        public const int MODE_800x600 = 3;
        public const int MODE_1024x768 = 4;
        public const int MODE_1280x1024 = 5;
        public const int MODE_1600x1200 = 6;
        public const int MODE_2048x1536 = 7;
        public const int MODE_2592x1944 = 8;
        public const int MODE_3840x2748 = 9;
        public const int MODE_1920x1200 = 10;
        /// <summary>
        /// MODE_SKIP and MODE_BIN reuse the values 0 and 1 of MODE_320x240 and MODE_640x480, so a
        /// bare number does not tell which set is meant. Only the call it goes to decides.
        /// </summary>
        public const int MODE_SKIP = 0;
        public const int MODE_BIN = 1;
        public const int BIN_SKIP_OFF = 0;
        public const int BIN_SKIP_2ND_PIXEL = 1;
        public const int BIN_SKIP_4TH_PIXEL = 2;
        /// <summary>
        /// These values run in the opposite direction to the field size: 100 maps to 2 and 30 maps
        /// to 0.
        /// </summary>
        public const int MEASUREFIELD_100 = 2;
        public const int MEASUREFIELD_60 = 1;
        public const int MEASUREFIELD_30 = 0;
        public const int SHUTTER_ROLLING = 0;
        public const int SHUTTER_GLOBAL_RESET = 1;
        public const int SHUTTER_GLOBAL = 2;
        /// <summary>
        /// Plain 0/1 values, usable wherever the API takes an int flag rather than a bool.
        /// </summary>
        public const int OFF = 0;
        public const int ON = 1;
        public const int FALLING_EDGE = 0;
        public const int RISING_EDGE = 1;
        public const int DELAYED_TRIGGER_RETURN = 0;
        public const int IMMEDIATE_TRIGGER_RETURN = 1;
        public const int IS_8BIT = 0;
        public const int IS_16BIT = 1;
        public const int DE_BAYER_3x3 = 0;
        public const int DE_BAYER_5x5 = 1;
        /// <summary>
        /// The gamma mode numbers do not follow the name order: default is 2, sRGB is 1 and ITU709
        /// is 0.
        /// </summary>
        public const int GAMMA_MODE_DEFAULT = 2;
        public const int GAMMA_MODE_sRGB = 1;
        public const int GAMMA_MODE_ITU709 = 0;
        public const int DISPLAY_GDI = 0;
        public const int DISPLAY_D3D = 1;
        /// <summary>
        /// The register numbers have gaps, for example 28 to 43, 43 to 81 and 120 to 125. They
        /// cannot be walked as one contiguous range.
        /// </summary>
        public const int REG_BRIGHTNESS = 1;
        public const int REG_CONTRAST = 2;
        public const int REG_GAMMA = 3;
        public const int REG_FLIPPED_V = 4;
        public const int REG_FLIPPED_H = 5;
        public const int REG_WHITE_BALANCE = 6;
        public const int REG_EXPOSURE_TIME = 7;
        public const int REG_EXPOSURE_TARGET = 8;
        public const int REG_RED = 9;
        public const int REG_GREEN = 10;
        public const int REG_BLUE = 11;
        public const int REG_BLACKLEVEL = 12;
        public const int REG_GAIN = 13;
        public const int REG_COLOR = 14;
        public const int REG_PLL = 15;
        public const int REG_STROBE_LENGHT = 16;
        public const int REG_STROBE_DELAY = 17;
        public const int REG_TRIGGER_DELAY = 18;
        public const int REG_SATURATION = 19;
        public const int REG_COLOR_ENHANCE = 20;
        public const int REG_TRIGGER_INVERT = 21;
        public const int REG_RECONNECTIONS = 22;
        public const int REG_MEASURE_FIELD_AE = 23;
        public const int REG_AVI_STATE = 24;
        public const int REG_FOCUS = 25;
        public const int REG_SHUTTER = 26;
        public const int REG_ROI_ID = 27;
        public const int REG_ROI_CYCLE = 28;
        /// <summary>
        /// Several registers below are far apart and in some cases not numbered consecutively. Each
        /// value has to be taken exactly as written.
        /// </summary>
        public const int REG_DEFECT_COR = 43;
        public const int REG_BAD_FRAME = 81;
        public const int REG_GOOD_FRAME = 82;
        public const int REG_SW_TRIG_MODE = 94;
        public const int REG_ROI_FPGA_ONE_FRAME = 96;
        public const int REG_CALLBACK_BR_FRAMES = 97;
        public const int REG_FGPA_VBLANKING = 98;
        public const int REG_FGPA_HBLANKING = 99;
        public const int REG_FGPA_CLK_DIVIDER = 100;
        public const int REG_FGPA_ON_BOARD = 101;
        public const int REG_SET_GPIO = 102;
        public const int REG_GET_GPIO = 103;
        public const int REG_SET_GPIO_MODE = 104;
        public const int REG_MASK_ROI_ID = 105;
        public const int REG_RED_OFFSET = 106;
        public const int REG_GREEN_OFFSET = 107;
        public const int REG_BLUE_OFFSET = 108;
        public const int REG_HUE = 109;
        public const int REG_COLOR_CORRECTION = 110;
        public const int REG_GAMMA_ENABLE = 111;
        public const int REG_GAMMA_MODE = 112;
        public const int REG_INVERT_PIXEL = 113;
        public const int REG_TNR = 115;
        public const int REG_BAYER_CONVERSION = 116;
        public const int REG_COLOR_PROCESSING = 117;
        public const int REG_USB_SPEED = 118;
        public const int REG_DEVICE_SPEED = 119;
        public const int REG_DATA_TRANSMISSION = 120;
        public const int REG_SIGNIFICANT_BITS = 125;
        public const int REG_GRAPHIC_MODE = 126;
        public const int REG_EDGE_ENHANCEMENT = 128;
        public const int REG_EDGE_ENHANCEMENT_GAIN = 129;
        public const int REG_TRIG_TIMEOUT = 138;
        public const int REG_PIPE_TIMEOUT_MODE = 139;
        public const int REG_RESET_CAMERA = 140;
        public const int REG_DISCONNECTIONS = 141;
        public const int REG_XACT_RECOVER_MODE = 142;
        public const int REG_RESET_TO_DEFAULT = 143;
        public const int REG_SW_TRIG_WD_MODE = 146;
        public const int REG_AQU_FRAMERATE = 147;
        /// <summary>
        /// Stands apart from the REG_* numbers. It is a setting value, not a register ID.
        /// </summary>
        public const int DEFAULT_GAMMA = 64;
        /// <summary>
        /// Two naming sets share the same numeric values, 0 to 5. The trailing-underscore names
        /// avoid clashing with ROI_ID_2 through ROI_ID_4 above.
        /// </summary>
        public const int ROI_ID_1_2 = 0;
        public const int ROI_ID_1_1 = 1;
        public const int ROI_ID_2 = 2;
        public const int ROI_ID_3 = 3;
        public const int ROI_ID_4 = 4;
        public const int ROI_ID_0 = 0;
        public const int ROI_ID_1 = 1;
        public const int ROI_ID_2_ = 2;
        public const int ROI_ID_3_ = 3;
        public const int ROI_ID_4_ = 4;
        public const int ROI_ID_5 = 5;
        /// <summary>
        /// Two step sizes exist side by side. Nothing in this class chooses between them.
        /// </summary>
        public const int ROI_STEP_SIZE = 4;
        public const int ROI_STEP_SIZE_11000 = 8;
        /// <summary>
        /// TRIG_* runs from 0 to 5. It overlaps the edge and trigger-return constants above, which
        /// reuse 0 and 1.
        /// </summary>
        public const int TRIG_SW_START = 0;
        public const int TRIG_SW_DO = 1;
        public const int TRIG_HW_START = 2;
        public const int TRIG_STOP = 3;
        public const int TRIG_SW_START_2 = 4;
        public const int TRIG_HW_START_2 = 5;
        /// <summary>
        /// ICubeSDK_GetVersion is the only entry point with an nType parameter that these two
        /// values fit.
        /// </summary>
        public const int DLL_VERSION = 0;
        public const int API_VERSION = 1;
        public const int CALLBACK_RAW = 0;
        public const int CALLBACK_RGB = 1;
        /// <summary>
        /// DISPLAY_NORMAL through DISPLAY_RECT share 0 and 1 with DISPLAY_GDI and DISPLAY_D3D, so
        /// the meaning again depends on the call.
        /// </summary>
        public const int DISPLAY_NORMAL = 0;
        public const int DISPLAY_FIT_TO_WINDOW = 1;
        public const int DISPLAY_RECT = 2;
        public const int AVI_DIB = 0;
        public const int NETCAM_NAME_LENGTH = 14;
        public const int NETCAM_SERIAL_LENGTH = 10;
        public const int NETCAM_VERSION_LENGTH = 9;
        /// <summary>
        /// IS_OPEN and IS_STARTED have the same value 1 as IC_ERROR. What a returned int means
        /// therefore depends on which call produced it.
        /// </summary>
        public const int IS_CLOSED = 0;
        public const int IS_OPEN = 1;
        public const int IS_STOPPED = 0;
        public const int IS_STARTED = 1;
        /// <summary>
        /// Event numbers 0 to 3 form their own set, separate from the status and mode values.
        /// </summary>
        public const int EVENT_NEW_FRAME = 0;
        public const int EVENT_DEV_DISCONNECTED = 1;
        public const int EVENT_DEV_RECONNECTED = 2;
        public const int EVENT_USB_TRANSFER_FAILED = 3;
        /// <summary>
        /// Another 0 to 2 set whose meaning comes only from the register or call it is used with.
        /// </summary>
        public const int MODE_TIMEOUT_NONE = 0;
        public const int MODE_TIMEOUT_ALL = 1;
        public const int MODE_TIMEOUT_PART = 2;

        /// <summary>
        /// Loads the driver library. It runs before any other ICubeSDK call, and the 64-bit library
        /// name means the process must run as 64-bit.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_Init")]
        public static extern int ICubeSDK_Init();

        /// <summary>
        /// The index given here is the same nCamIndex that every later per-camera call must
        /// receive.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_Open")]
        public static extern int ICubeSDK_Open(int nCamIndex);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_Close")]
        public static extern int ICubeSDK_Close(int nCamIndex);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_IsOpen")]
        public static extern int ICubeSDK_IsOpen(int nCamIndex);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_IsOpenEx")]
        public static extern int ICubeSDK_IsOpenEx(int nCamIndex);

        /// <summary>
        /// The callback pointer is handed to native code. The delegate behind it must be kept
        /// referenced for as long as the callback is registered, or the garbage collector may free
        /// it.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SetCallback")]
        public static extern int ICubeSDK_SetCallback(int nCamIndex, int nMode, IntPtr pCallbackFunc, int pCBContext);

        /// <summary>
        /// The keep-alive rule for the delegate behind SetCallback applies equally to
        /// pCallbackFuncEx.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SetCallbackEx")]
        public static extern int ICubeSDK_SetCallbackEx(int nCamIndex, int nMode, IntPtr pCallbackFuncEx, int pCBContext);

        /// <summary>
        /// Preview and Callback are ints, not bools, so they take int values such as OFF and ON.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_Start")]
        public static extern int ICubeSDK_Start(int nCamIndex, IntPtr ImgHandle, int Preview, int Callback);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_IsStarted")]
        public static extern int ICubeSDK_IsStarted(int nCamIndex);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_Stop")]
        public static extern int ICubeSDK_Stop(int nCamIndex);

        /// <summary>
        /// The resolution comes back through the two ref ints. The return value is only the status.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetSize")]
        public static extern int ICubeSDK_GetSize(int nCamIndex, ref int pnXRes, ref int pnYRes);

        /// <summary>
        /// The native side writes into the StringBuilder. The caller must give it enough Capacity
        /// beforehand. The NETCAM_*_LENGTH constants give the sizes for name, serial and version.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetName")]
        public static extern int ICubeSDK_GetName(int nCamIndex, StringBuilder Name);

        /// <summary>
        /// Writes a counter into pnFrames. The return value again reports only the call status.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetBrokenFrames")]
        public static extern int ICubeSDK_GetBrokenFrames(int nCamIndex, ref int pnFrames);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetGoodFrames")]
        public static extern int ICubeSDK_GetGoodFrames(int nCamIndex, ref int pnFrames);

        /// <summary>
        /// DISP_PROPERTY is passed by value, so this call cannot report a changed rectangle back.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SetDisplayMode")]
        public static extern int ICubeSDK_SetDisplayMode(int nCamIndex, int nMode, DISP_PROPERTY property);

        /// <summary>
        /// Returns void, so there is no status to check here, unlike almost every other call. The
        /// StringBuilder capacity rule still holds.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetVersion")]
        public static extern void ICubeSDK_GetVersion(int nType, StringBuilder pVersion);

        /// <summary>
        /// Writes into a StringBuilder like GetName, so pVersion needs enough capacity before the
        /// call.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetFWVersion")]
        public static extern int ICubeSDK_GetFWVersion(int nCamIndex, StringBuilder pVersion);

        /// <summary>
        /// Despite the parameter name pVersion, the text written is the serial.
        /// NETCAM_SERIAL_LENGTH gives the needed capacity.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetSerialNum")]
        public static extern int ICubeSDK_GetSerialNum(int nCamIndex, StringBuilder pVersion);

        /// <summary>
        /// Passed by ref, so the native side receives a pointer to the caller's struct and may
        /// write back into it.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SetResolution")]
        public static extern int ICubeSDK_SetResolution(int nCamIndex, ref ROI_PROPERTY property);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetResolution")]
        public static extern int ICubeSDK_GetResolution(int nCamIndex, ref ROI_PROPERTY property);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetResolutionRange")]
        public static extern int ICubeSDK_GetResolutionRange(int nCamIndex, ref ROI_RANGE_PROPERTY property);

        /// <summary>
        /// Takes the same argument list as ICubeSDK_Start.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SetResolutionParam")]
        public static extern int ICubeSDK_SetResolutionParam(int nCamIndex, IntPtr ImgHandle, int Preview, int Callback);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SetMode")]
        public static extern int ICubeSDK_SetMode(int nCamIndex, int nMode);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetMode")]
        public static extern int ICubeSDK_GetMode(int nCamIndex, ref int pMode);

        /// <summary>
        /// pLength goes in as the capacity of pList and may come back changed, so pList must be at
        /// least as long as the value passed in.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetModeList")]
        public static extern int ICubeSDK_GetModeList(int nCamIndex, ref int pLength, int[] pList);

        /// <summary>
        /// nParameter and nMode are both plain ints. Passing them in the wrong order compiles
        /// without any error.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SetBinSkip")]
        public static extern int ICubeSDK_SetBinSkip(int nCamIndex, int nParameter, int nMode);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetBinSkip")]
        public static extern int ICubeSDK_GetBinSkip(int nCamIndex, ref int nParameter, int nMode);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetBinSkipList")]
        public static extern int ICubeSDK_GetBinSkipList(int nCamIndex, int nMode, ref int pLenght, ref int pList);

        /// <summary>
        /// The path is marshalled as an ANSI string by the default DllImport character set.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SaveToFile")]
        public static extern int ICubeSDK_SaveToFile(int nCamIndex, string Name);

        /// <summary>
        /// nTimeInSecs is a duration in seconds. The path is marshalled as ANSI, like SaveToFile.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SaveAvi")]
        public static extern int ICubeSDK_SaveAvi(int nCamIndex, string Name, int nMode, int nTimeInSecs);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SetTrigger")]
        public static extern int ICubeSDK_SetTrigger(int nCamIndex, int nMode);

        /// <summary>
        /// The mode comes back through the ref int. The return value is only the status.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetTrigger")]
        public static extern int ICubeSDK_GetTrigger(int nCamIndex, ref int nMode);

        /// <summary>
        /// Type takes one of the REG_* constants. Value is unsigned, so signed settings must be
        /// converted by the caller.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SetCamParameter")]
        public static extern int ICubeSDK_SetCamParameter(int nCamIndex, int Type, uint Value);

        /// <summary>
        /// The register value is written into the caller's uint. A failed call can leave it
        /// unchanged, so check the status first.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetCamParameter")]
        public static extern int ICubeSDK_GetCamParameter(int nCamIndex, int Type, ref uint Value);

        /// <summary>
        /// Fills a PARAM_PROPERTY for the REG_* register given in Type.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetCamParameterRange")]
        public static extern int ICubeSDK_GetCamParameterRange(int nCamIndex, int Type, ref PARAM_PROPERTY property);

        /// <summary>
        /// Float exposure, separate from the uint register path. Its bounds come from
        /// ICubeSDK_GetExposureRange.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SetExposure")]
        public static extern int ICubeSDK_SetExposure(int nCamIndex, float Value);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetExposure")]
        public static extern int ICubeSDK_GetExposure(int nCamIndex, ref float Value);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetExposureRange")]
        public static extern int ICubeSDK_GetExposureRange(int nCamIndex, ref PARAM_PROPERTY_f property);

        /// <summary>
        /// bAuto returns as an int flag, matching the int flags in the PARAM_PROPERTY structs.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_GetParamAuto")]
        public static extern int ICubeSDK_GetParamAuto(int nCamIndex, int Type, ref int bAuto);

        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SetParamAuto")]
        public static extern int ICubeSDK_SetParamAuto(int nCamIndex, int Type, int bAuto);

        /// <summary>
        /// Takes only the register type and no value to pass.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SetParamAutoDef")]
        public static extern int ICubeSDK_SetParamAutoDef(int nCamIndex, int Type);

        /// <summary>
        /// Like SetParamAutoDef, it takes only the register type and no value.
        /// </summary>
        [DllImport("ICubeSDK64.dll", EntryPoint = "ICubeSDK_SetParamOnePush")]
        public static extern int ICubeSDK_SetParamOnePush(int nCamIndex, int Type);
    }
    #endregion
}
