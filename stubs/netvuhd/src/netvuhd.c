/* Stand-in for netvuhd.dll, the TelvoTor (Dedicated Micros) recorder's native client library
 * (another product's; not served by any registry). Only the exports Zalleren's DMImportedFunctions
 * declares. There is no recorder behind it and no video window is made: slot 0 is the only slot;
 * a connect (Connect1 or ConnectMulti) reports, from a thread of its own as the library does,
 * status 0 (connected) to the registered status callback and, when GetDVRDetailsOnConnect asked
 * for it, status 34 (video details) with a block of two cameras with blank titles. */
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <sys/mman.h>

typedef void (*status_cb)(int slot, int reason, int data);

/* The block the library points to with status 34 (ConnectionDetails in Zalleren.DVR). */
struct connection_details {
    int32_t number_of_cameras;
    int64_t viewable_cam_mask;
    unsigned char camera_titles[64 * 16];
};

static status_cb callback;
static int details_on_connect;
static struct connection_details *details;

static void *report_connect(void *arg)
{
    status_cb cb = callback;
    if (cb == 0) return 0;
    cb(0, 0, 0);
    if (details_on_connect) {
        /* The data argument is a 32-bit int, so the block lives in the low 2 GB. */
        if (details == 0) {
            void *p = mmap(0, sizeof *details, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
            if (p == MAP_FAILED) return 0;
            details = p;
        }
        memset(details, 0, sizeof *details);
        details->number_of_cameras = 2;
        details->viewable_cam_mask = 3;
        cb(0, 34, (int)(intptr_t)details);
    }
    return 0;
}

static int start_connect(void)
{
    pthread_t t;
    if (pthread_create(&t, 0, report_connect, 0) != 0) return -7;
    pthread_detach(t);
    return 0;
}

int Initialize(void) { return 0; }
int CreateConnection(int x, int y, int width, int height, void *window, int cgi) { return 0; }
int ResizeAndPositionWindow(int slot, int x, int y, int width, int height) { return 0; }
int GetActiveQuadrant(int slot) { return 1; }
void SetActiveQuadrant(int slot, int quadrant) { }
void Disconnect(int slot) { }
void DestroyConnection(int slot) { callback = 0; details_on_connect = 0; }
void ShowDisplayForm(int slot) { }
void HideDisplayForm(int slot) { }
void ChangeMode(int slot, int mode) { }
void ChangeDisplayMode(int slot, int displayMode) { }
void ChangeCameraMulti(int slot, int displayMode, int quadrant, int camera) { }
int ConnectMulti(int slot, const char *ip, int displayMode, int cameraMask, const char *user, const char *password) { return start_connect(); }
int Connect1(int slot, const char *ip, int camera, const char *user, const char *password) { return start_connect(); }
void Finalize(void) { }
void GotoTimeAndPause(int slot, int year, int month, int day, int hour, int minute, int second) { }
void RegisterStatusCallback(int slot, status_cb cb) { callback = cb; }
void MouseListener(int slot, int enable) { }
void GetDVRDetailsOnConnect(int slot, int enable) { details_on_connect = enable; }
