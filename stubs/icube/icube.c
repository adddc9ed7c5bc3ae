/*
 * Stand-in for the PolyCube camera driver ICubeSDK64.dll (iCube SDK), a plain stand-in, not the
 * real product. Built as libICubeSDK64.so; Mono finds it under the DllImport name "ICubeSDK64.dll"
 * through the dllmap in Dalnerel.exe.config. Only the 19 functions Dalnerel calls are here.
 *
 * The stand-in camera is present when the environment variable DALNEREL_POLYCUBE_IMAGE is set:
 * ICubeSDK_Init then finds one camera, model "NET 11000 CU". Without the variable Init finds
 * none, as on a machine without the camera. The frame the camera "sees" is the file named by the
 * variable; ICubeSDK_SaveToFile copies it byte for byte to the target. The camera saves bitmaps
 * only, so the target must end in ".bmp" and the file must be a BMP (no conversion here).
 * Parameters set on the camera are kept and read back; the frame callback is stored, never called.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define IC_SUCCESS          0
#define IC_ERROR            1
#define IC_IF_NOT_OPEN     -1
#define IC_WRONG_PARAM     -2
#define IC_IF_NOT_ENABLED  -9

#define REG_EXPOSURE_TIME   7
#define MODE_3840x2748      9
#define NUM_REG           256

typedef struct { int bEnabled; int bAuto; int bOnePush; unsigned int nDef; unsigned int nMin; unsigned int nMax; } PARAM_PROPERTY;
typedef struct { int bEnabled; int nXRes; int nYRes; int nXPos; int nYPos; } ROI_PROPERTY;
typedef int (*FRAME_CALLBACK)(void *pBuf, int lBufferSize, int pCBContext);

static int cam_count;                    /* cameras found by ICubeSDK_Init */
static int cam_open;
static int cam_started;
static int cam_mode = MODE_3840x2748;    /* the one full-frame mode this camera offers */
static int bin_param, bin_mode;
static ROI_PROPERTY cam_roi;
static int trigger_mode;
static unsigned int reg_value[NUM_REG];
static int reg_auto[NUM_REG] = { [REG_EXPOSURE_TIME] = 1 };   /* exposure starts in auto mode */
static FRAME_CALLBACK frame_callback;
static int callback_mode, callback_context;

static int cam_ok(int nCamIndex)
{
    return nCamIndex >= 0 && nCamIndex < cam_count && cam_open;
}

void ICubeSDK_GetVersion(int nType, char *pVersion)
{
    (void)nType;
    strcpy(pVersion, "stand-in");       /* the caller's buffer holds 9 characters */
}

int ICubeSDK_Init(void)
{
    const char *image = getenv("DALNEREL_POLYCUBE_IMAGE");
    cam_count = (image != NULL && image[0] != '\0') ? 1 : 0;
    return cam_count;
}

int ICubeSDK_GetName(int nCamIndex, char *Name)
{
    if (nCamIndex < 0 || nCamIndex >= cam_count)
        return IC_ERROR;
    strcpy(Name, "NET 11000 CU");
    return IC_SUCCESS;
}

int ICubeSDK_Open(int nCamIndex)
{
    if (nCamIndex < 0 || nCamIndex >= cam_count)
        return IC_ERROR;
    cam_open = 1;
    return IC_SUCCESS;
}

int ICubeSDK_GetModeList(int nCamIndex, int *pLength, int *pList)
{
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    if (*pLength < 1) return IC_WRONG_PARAM;
    pList[0] = MODE_3840x2748;
    *pLength = 1;
    return IC_SUCCESS;
}

int ICubeSDK_GetMode(int nCamIndex, int *pMode)
{
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    *pMode = cam_mode;
    return IC_SUCCESS;
}

int ICubeSDK_SetMode(int nCamIndex, int nMode)
{
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    if (nMode != MODE_3840x2748) return IC_WRONG_PARAM;
    cam_mode = nMode;
    return IC_SUCCESS;
}

int ICubeSDK_SetBinSkip(int nCamIndex, int nParameter, int nMode)
{
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    bin_param = nParameter;
    bin_mode = nMode;
    return IC_SUCCESS;
}

int ICubeSDK_SetResolution(int nCamIndex, ROI_PROPERTY *property)
{
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    cam_roi = *property;
    return IC_SUCCESS;
}

int ICubeSDK_GetCamParameterRange(int nCamIndex, int Type, PARAM_PROPERTY *property)
{
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    if (Type < 0 || Type >= NUM_REG) return IC_WRONG_PARAM;
    property->bEnabled = 1;
    property->bAuto = (Type == REG_EXPOSURE_TIME);
    property->bOnePush = 0;
    property->nDef = 0;
    property->nMin = 0;
    property->nMax = 0xFFFFFFFFu;
    return IC_SUCCESS;
}

int ICubeSDK_SetCamParameter(int nCamIndex, int Type, unsigned int Value)
{
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    if (Type < 0 || Type >= NUM_REG) return IC_WRONG_PARAM;
    reg_value[Type] = Value;
    return IC_SUCCESS;
}

int ICubeSDK_GetCamParameter(int nCamIndex, int Type, unsigned int *Value)
{
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    if (Type < 0 || Type >= NUM_REG) return IC_WRONG_PARAM;
    *Value = reg_value[Type];
    return IC_SUCCESS;
}

int ICubeSDK_SetParamAuto(int nCamIndex, int Type, int bAuto)
{
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    if (Type != REG_EXPOSURE_TIME) return IC_IF_NOT_ENABLED;
    reg_auto[Type] = bAuto;
    return IC_SUCCESS;
}

int ICubeSDK_GetParamAuto(int nCamIndex, int Type, int *bAuto)
{
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    if (Type != REG_EXPOSURE_TIME) return IC_IF_NOT_ENABLED;
    *bAuto = reg_auto[Type];
    return IC_SUCCESS;
}

int ICubeSDK_SetCallback(int nCamIndex, int nMode, void *pCallbackFunc, int pCBContext)
{
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    frame_callback = (FRAME_CALLBACK)pCallbackFunc;
    callback_mode = nMode;
    callback_context = pCBContext;
    return IC_SUCCESS;
}

int ICubeSDK_Start(int nCamIndex, void *ImgHandle, int Preview, int Callback)
{
    (void)ImgHandle; (void)Preview; (void)Callback;
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    cam_started = 1;
    return IC_SUCCESS;
}

int ICubeSDK_Stop(int nCamIndex)
{
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    cam_started = 0;
    return IC_SUCCESS;
}

int ICubeSDK_SetTrigger(int nCamIndex, int nMode)
{
    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    if (nMode < 0 || nMode > 5) return IC_WRONG_PARAM;
    trigger_mode = nMode;
    return IC_SUCCESS;
}

/* Writes the frame the camera sees (the file named by DALNEREL_POLYCUBE_IMAGE) to Name. */
int ICubeSDK_SaveToFile(int nCamIndex, const char *Name)
{
    const char *image = getenv("DALNEREL_POLYCUBE_IMAGE");
    size_t len = strlen(Name);
    char buf[65536];
    size_t n;
    FILE *in, *out;
    int result = IC_SUCCESS;

    if (!cam_ok(nCamIndex)) return IC_IF_NOT_OPEN;
    if (!cam_started || image == NULL) return IC_ERROR;            /* no frame */
    if (len < 4 || strcasecmp(Name + len - 4, ".bmp") != 0) return IC_WRONG_PARAM;

    in = fopen(image, "rb");
    if (in == NULL) return IC_ERROR;
    if (fread(buf, 1, 2, in) != 2 || buf[0] != 'B' || buf[1] != 'M')
    {
        fclose(in);
        return IC_ERROR;                                           /* not a bitmap */
    }
    out = fopen(Name, "wb");
    if (out == NULL)
    {
        fclose(in);
        return IC_ERROR;
    }
    n = 2;
    do
    {
        if (fwrite(buf, 1, n, out) != n) result = IC_ERROR;
    } while ((n = fread(buf, 1, sizeof buf, in)) > 0);
    if (ferror(in)) result = IC_ERROR;
    fclose(in);
    if (fclose(out) != 0) result = IC_ERROR;
    return result;
}
