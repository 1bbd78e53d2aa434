/* Stand-in for evAPI.dll, the Exacq recorder's native client library (another product's; not
 * served by any registry). Only the exports Zalleren's ExacqDiscovery, ExacqApi and the Exacq
 * MultiViewer call. There is no recorder behind it: every call succeeds, the recorder has two
 * cameras (ids 1 and 2) with empty names, a search finds no footage and no video window is made. */
#include <stdint.h>
#include <string.h>

static int instance;

void *EVAPI_Init(void) { return &instance; }
int EVAPI_SetCallback(void *handle, void *callback) { return 0; }
int EVAPI_Open(void *handle, const char *host, int16_t port) { return 0; }
int EVAPI_Login(void *handle, const char *user, const char *pass) { return 0; }
int EVAPI_Close(void *handle) { return 0; }
int EVAPI_Cleanup(void *handle) { return 0; }
uint32_t EVAPI_NumCameras(void *handle) { return 2; }
uint32_t EVAPI_GetCameraId(void *handle, uint32_t idx) { return idx + 1; }

int EVAPI_GetCameraName(void *handle, uint32_t deviceId, char *buf, uint32_t bufsize)
{
    if (bufsize > 0) memset(buf, 0, bufsize);
    return 0;
}

int EVAPI_SetPlaySpeed(void *handle, int speed) { return 0; }
int EVAPI_SearchCamera(void *handle, uint32_t camera, int *startTime, int *endTime) { return 0; }
int EVAPI_SearchMultiCamera(void *handle, uint32_t *camera, uint32_t count, int *startTime, int *endTime) { return 0; }
int EVAPI_SetFrame(void *handle, int index) { return 0; }
void *EVAPI_CreateWindow(void *handle, void *parent, uint32_t frameRate) { return 0; }
int EVAPI_StreamMultiCamera(void *window, uint32_t **cameras, uint32_t count) { return 0; }
