/*
 * Stand-in for TmA4DrvM.dll, the driver of the telephone voice card, so that the PhoneRing binding
 * can run where neither the card nor its driver is. It is not the driver: it is one card with 4
 * channels, 0 to 3, that can call each other by dialling a channel's number. It posts no window
 * messages (there is no window system here), so callers read its events with TV_GetEvent.
 * stubs/TmA4DrvM.targets builds it as TmA4DrvM.dll.so, the name that .NET on Linux loads.
 *
 * A call made while the card is closed, naming a channel outside 0 to 3, or whose file can't be
 * opened, fails: it changes nothing, leaves an error code for TV_GetLastError and returns 0. Where
 * 0 is an answer, it returns what the call gives for "nothing": TV_GetEvent and TV_GetVolume -1,
 * VS_GetSigFreq non-zero.
 */
#include <ctype.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define CHANNELS 4
#define QUEUE 16
#define BUFLEN 46
#define VERSION 0x0100
#define SERIAL 0x20261213

enum { ERR_CLOSED = 1, ERR_CHANNEL, ERR_FILE, ERR_ARG, ERR_STATE };
enum { TEvent_Ring = 3, TEvent_DialEnd = 4, TEvent_PlayEnd = 5, TEvent_HangUp = 12, TEvent_Busy = 14 };

/* The binding's TEvent: iChannel, 2 bytes of padding, EventType, then EDATA (4 + 46, padded to 52). */
typedef struct
{
    int16_t iChannel;
    int32_t EventType;
    struct
    {
        int32_t Result;
        uint8_t Buf[BUFLEN];
    } Data;
} TEvent;
_Static_assert(sizeof(TEvent) == 60, "TEvent is 60 bytes");

typedef struct
{
    TEvent queue[QUEUE];
    int head, count;
    int offhook, ringing, answered;
    int peer;                   /* the other end of its call, -1 when none */
    char dial[BUFLEN];          /* the digits of its last dial */
    int digits, pending;        /* how many, and whether they are still in progress */
    void *hwnd;
    int replaying;              /* a play with bReplay, on until TV_StopPlayFile */
    long played;
    FILE *rec;
    long recorded, reclimit;
} Channel;

/* Everything that opening the card sets afresh. */
static struct
{
    int open;
    Channel ch[CHANNELS];
    int ring;
    int doplay[CHANNELS], mic[CHANNELS], micspk[CHANNELS], echo[CHANNELS];
    double dtmf[4];
    int sigfreq[8][2];
    int volume[8];
    char recpath[PATH_MAX];     /* the full name of the last recording */
    int dtmfspeed, dtmflevel, dialvol, busynum, silelength, offhooktype, telspeed, teltype;
} card;

static int cryptserial, software, lasterror;

static int fail(int code)
{
    lasterror = code;
    return 0;
}

static int opened(void)
{
    return card.open ? 1 : fail(ERR_CLOSED);
}

/* The channel, or NULL with an error left when the card is closed or has no such channel. */
static Channel *channel(short iChannel)
{
    if (!opened())
        return NULL;
    if (iChannel < 0 || iChannel >= CHANNELS)
        return fail(ERR_CHANNEL), NULL;
    return &card.ch[iChannel];
}

/* Puts an event in channel c's queue; a full queue drops its oldest. */
static void post(int c, int type, int result, const char *buf, int len)
{
    Channel *p = &card.ch[c];
    TEvent *e;
    if (p->count == QUEUE)
    {
        p->head = (p->head + 1) % QUEUE;
        p->count--;
    }
    e = &p->queue[(p->head + p->count++) % QUEUE];
    memset(e, 0, sizeof *e);
    e->iChannel = (int16_t)c;
    e->EventType = type;
    e->Data.Result = result;
    if (len)
        memcpy(e->Data.Buf, buf, len);
}

static void close_files(void)
{
    for (int c = 0; c < CHANNELS; c++)
        if (card.ch[c].rec)
        {
            fclose(card.ch[c].rec);
            card.ch[c].rec = NULL;
        }
}

static void open_card(void)
{
    close_files();
    memset(&card, 0, sizeof card);
    card.open = card.ring = 1;
    for (int c = 0; c < CHANNELS; c++)
        card.ch[c].peer = -1;
}

/* Channel c goes off-hook; when it rings, that answers the call. */
static void off_hook(int c)
{
    Channel *p = &card.ch[c];
    if (p->ringing)
    {
        p->ringing = 0;
        p->answered = card.ch[p->peer].answered = 1;
    }
    p->offhook = 1;
}

/* Channel c hangs up its end: the call ends and the other end gets TEvent_HangUp. */
static void end_call(int c)
{
    Channel *p = &card.ch[c], *q;
    if (p->peer < 0)
        return;
    q = &card.ch[p->peer];
    post(p->peer, TEvent_HangUp, 0, NULL, 0);
    q->ringing = q->answered = p->answered = 0;
    q->peer = p->peer = -1;
}

/* Ends channel c's dial with TEvent_DialEnd, then calls the channel that its digits name. */
static void finish_dial(int c)
{
    Channel *p = &card.ch[c], *q;
    int t = p->dial[0] - '0';
    p->pending = 0;
    post(c, TEvent_DialEnd, p->digits, p->dial, p->digits);
    if (p->digits != 1 || t < 0 || t >= CHANNELS || p->peer >= 0)
        return;
    q = &card.ch[t];
    if (q->offhook || q->peer >= 0)
    {
        post(c, TEvent_Busy, 0, NULL, 0);
        return;
    }
    q->ringing = 1;
    q->peer = c;
    p->peer = t;
    if (card.ring)
        post(t, TEvent_Ring, 0, NULL, 0);
}

/* The line loops back: what a channel plays while it records goes to its recording. */
static void record(Channel *p, const char *buf, size_t n)
{
    if (!p->rec)
        return;
    if (p->reclimit > 0 && n > (size_t)(p->reclimit - p->recorded))
        n = (size_t)(p->reclimit - p->recorded);
    p->recorded += (long)fwrite(buf, 1, n, p->rec);
}

/* Turns a channel's switch on or off; FALSE when it already was so. */
static int flip(int *sw, int on)
{
    if (*sw == on)
        return fail(ERR_STATE);
    *sw = on;
    return 1;
}

/* Sets a per-channel switch; iChannel -1 sets it on every channel where all is TRUE. */
static int set_switch(int *sw, short iChannel, int on, int all)
{
    if (!(all && iChannel == -1 ? opened() : channel(iChannel) != NULL))
        return 0;
    for (int c = 0; c < CHANNELS; c++)
        if (iChannel == -1 || c == iChannel)
            sw[c] = on;
    return 1;
}

/* Open and close */

int TV_Initialize(void)
{
    open_card();
    return CHANNELS;
}

int TV_InitializeEX(int dwDeviceType, int bWaitForInsert)
{
    open_card();
    return CHANNELS;
}

/* Opens the card afresh; FALSE is success. */
int TV_ReInit(void)
{
    open_card();
    return 0;
}

void TV_Disable(void)
{
    close_files();
    card.open = 0;
}

int TV_GetInitState(int iDeviceID)
{
    return card.open;
}

/* The card's PC state: 0xC3 when a channel is off-hook, else 0x83. */
int TV_GetPcState(int *nPcState)
{
    if (!opened())
        return 0;
    *nPcState = 0x83;
    for (int c = 0; c < CHANNELS; c++)
        if (card.ch[c].offhook)
            *nPcState = 0xC3;
    return 1;
}

int TV_GetDeviceNum(void)
{
    return opened() ? 1 : 0;
}

int TV_GetChannels(void)
{
    return opened() ? CHANNELS : 0;
}

/* The binding calls this with a device number, and gets the serial back, or with a buffer of at
   least 9 bytes, which gets the serial as hex text, and gets TRUE back. A value below 0x10000 is
   taken for a device number, as no buffer lies there. The card is the only device. */
int TV_GetSerial(intptr_t device_or_serial)
{
    if (!opened())
        return 0;
    if ((uintptr_t)device_or_serial < 0x10000)
        return SERIAL;
    sprintf((char *)device_or_serial, "%X", SERIAL);
    return 1;
}

int Tma4drv_DLL_Version(const char *code)
{
    return VERSION;
}

void TV_EnableCryptOfSerial(int bEnable)
{
    cryptserial = bEnable;
}

void TV_EnableSoftWare(int bEnable)
{
    software = bEnable;
}

/* Events */

int TV_RegMsgWnd(short iChannel, void *hWnd, int bType)
{
    Channel *p = channel(iChannel);
    if (!p)
        return 0;
    p->hwnd = hWnd;
    return 1;
}

int TV_GetEvent(short iChannel, TEvent *ee)
{
    Channel *p = channel(iChannel);
    if (!p)
        return -1;
    if (p->pending)
        finish_dial(iChannel);
    if (!p->count)
        return -1;
    *ee = p->queue[p->head];
    p->head = (p->head + 1) % QUEUE;
    p->count--;
    return ee->EventType;
}

int TV_ClearEvent(void)
{
    int removed = 0;
    if (!opened())
        return 0;
    for (int c = 0; c < CHANNELS; c++)
    {
        removed += card.ch[c].count;
        card.ch[c].count = 0;
    }
    return removed;
}

int TV_GetLastError(void)
{
    int error = lasterror;
    lasterror = 0;
    return error;
}

int TV_GetHighWORD(int uValue)
{
    return (int)(((uint32_t)uValue >> 16) & 0xFFFF);
}

/* Line */

void TV_OffHookCtrl(short iChannel)
{
    if (channel(iChannel))
        off_hook(iChannel);
}

void TV_HangUpCtrl(short iChannel)
{
    Channel *p = channel(iChannel);
    if (!p)
        return;
    end_call(iChannel);
    p->offhook = p->pending = 0;
}

int TV_OffHookDetect(short iChannel)
{
    Channel *p = channel(iChannel);
    return p ? p->offhook : 0;
}

int TV_RingDetect(short iChannel)
{
    Channel *p = channel(iChannel);
    return p ? p->ringing && card.ring : 0;
}

void TV_EnableRing(int bEnable)
{
    if (opened())
        card.ring = bEnable;
}

void TV_SetOffHookType(int bType)
{
    if (opened())
        card.offhooktype = bType;
}

int TV_IsTalkState(void)
{
    if (!opened())
        return 0;
    for (int c = 0; c < CHANNELS; c++)
        if (card.ch[c].answered)
            return 1;
    return 0;
}

/* Dialling */

int TV_StartDialEx(short iChannel, const char *code, int st, int stl)
{
    Channel *p = channel(iChannel);
    int n = 0;
    if (!p)
        return 0;
    if (!p->offhook)
        return fail(ERR_STATE);
    for (; code && *code; code++)
        if (n < BUFLEN && (isdigit((unsigned char)*code) || *code == '*' || *code == '#'))
            p->dial[n++] = *code;
    if (!n)
        return fail(ERR_ARG);
    p->digits = n;
    p->pending = 1;
    if (!stl)
        return 3;
    finish_dial(iChannel);
    return 2;
}

int TV_StopDial(short iChannel)
{
    Channel *p = channel(iChannel);
    if (!p)
        return 0;
    p->pending = 0;
    return 1;
}

int TV_DialRest(short iChannel)
{
    Channel *p = channel(iChannel);
    return p && p->pending ? p->digits : 0;
}

int TV_CheckDialSignal(void)
{
    if (!opened())
        return 0;
    for (int c = 0; c < CHANNELS; c++)
        if (card.ch[c].offhook && card.ch[c].peer < 0 && !card.ch[c].pending)
            return 1;
    return 0;
}

void TV_SetSendDTMFSpeed(int speed)
{
    if (opened())
        card.dtmfspeed = speed;
}

void TV_SetDialVolLevel(int nLevel)
{
    if (opened())
        card.dialvol = nLevel;
}

void TV_SetBusyNum(int nBusyNum)
{
    if (opened())
        card.busynum = nBusyNum;
}

/* DTMF and signal settings */

double TV_SetDTMFParam(int nFlow, int nSlow, double nValue, int nNum)
{
    if (!opened())
        return 0;
    if (nSlow < 0 || nSlow >= 4 || (nFlow != 1 && nFlow != 2))
        return fail(ERR_ARG);
    if (nFlow == 2)
        card.dtmf[nSlow] = nValue;
    return card.dtmf[nSlow];
}

void TV_SetCheckDTMFLevel(int nLevel)
{
    if (opened())
        card.dtmflevel = nLevel;
}

int VS_SetSigFreq(int freq, int freq1, int ID)
{
    if (!opened())
        return 0;
    if (ID < 0 || ID >= 8)
        return fail(ERR_ARG);
    card.sigfreq[ID][0] = freq;
    card.sigfreq[ID][1] = freq1;
    return 1;
}

/* 0 is a dial signal: some frequency pair is set and a channel hears a dial tone. The first set
   pair's ID goes into ProcessBuf as text, cut to nBufLen bytes with its NUL. */
int VS_GetSigFreq(char *ProcessBuf, int nBufLen)
{
    if (!TV_CheckDialSignal())
        return 1;
    for (int i = 0; i < 8; i++)
        if (card.sigfreq[i][0] || card.sigfreq[i][1])
        {
            if (nBufLen > 0)
                snprintf(ProcessBuf, (size_t)nBufLen, "%d", i);
            return 0;
        }
    return 1;
}

/* Playing */

int TV_StartPlayFile(short iChannel, const char *FilePath, int lSeek, int lMaxNum, int bOpenPlay,
                     int bReplay, int bSetVolume, int nTimeout)
{
    Channel *p = channel(iChannel);
    char buf[4096];
    size_t n, want;
    long played = 0;
    int bad;
    FILE *f;
    if (!p)
        return 0;
    f = FilePath ? fopen(FilePath, "rb") : NULL;
    if (!f || fseek(f, lSeek, SEEK_SET) != 0)
    {
        if (f)
            fclose(f);
        return fail(ERR_FILE);
    }
    for (;;)
    {
        want = sizeof buf;
        if (lMaxNum > 0 && (size_t)(lMaxNum - played) < want)
            want = (size_t)(lMaxNum - played);
        if (!want || !(n = fread(buf, 1, want, f)))
            break;
        played += (long)n;
        record(p, buf, n);
    }
    bad = ferror(f);
    fclose(f);
    if (bad)
        return fail(ERR_FILE);
    if (bOpenPlay)
        off_hook(iChannel);
    p->replaying = bReplay;
    p->played = played;
    if (!bReplay)
        post(iChannel, TEvent_PlayEnd, (int)played, NULL, 0);
    return 1;
}

int TV_StopPlayFile(short iChannel, int lDevID)
{
    Channel *p = channel(iChannel);
    if (!p)
        return 0;
    if (!p->replaying)
        return fail(ERR_STATE);
    p->replaying = 0;
    post(iChannel, TEvent_PlayEnd, (int)p->played, NULL, 0);
    return 1;
}

int TV_OpenDoPlay(short iChannel)
{
    return channel(iChannel) ? flip(&card.doplay[iChannel], 1) : 0;
}

int TV_CloseDoPlay(short iChannel)
{
    return channel(iChannel) ? flip(&card.doplay[iChannel], 0) : 0;
}

/* Recording */

int TV_StartRecordFile(short iChannel, const char *fname, int seek, int num)
{
    Channel *p = channel(iChannel);
    if (!p)
        return 0;
    if (p->rec)
        return fail(ERR_STATE);
    if (seek < 0)
        return fail(ERR_ARG);
    if (!fname || !(p->rec = fopen(fname, "wb")))
        return fail(ERR_FILE);
    fseek(p->rec, seek, SEEK_SET);
    p->recorded = 0;
    p->reclimit = num;
    if (!realpath(fname, card.recpath))
        card.recpath[0] = '\0';
    return 1;
}

int TV_StopRecordFile(short iChannel, int nDevID, int bClearBusy)
{
    Channel *p = channel(iChannel);
    if (!p)
        return 0;
    if (!p->rec)
        return fail(ERR_STATE);
    fclose(p->rec);
    p->rec = NULL;
    post(iChannel, TEvent_PlayEnd, (int)p->recorded, NULL, 0);
    return 1;
}

/* When pOutBuf holds the last recording's file name, writes its full name there (the buffer holds
   MAX_PATH, 260 bytes, as on Windows) and returns the length of the file name (iLen 0) or of its
   folder's path (iLen 1). */
int TV_GetSoundRecordFilePath(char *pOutBuf, int iLen)
{
    char *slash = strrchr(card.recpath, '/');
    if (!opened())
        return 0;
    if (iLen != 0 && iLen != 1)
        return fail(ERR_ARG);
    if (!slash || !pOutBuf || strcmp(pOutBuf, slash + 1) != 0 || strlen(card.recpath) >= 260)
        return fail(ERR_FILE);
    strcpy(pOutBuf, card.recpath);
    return iLen ? (int)(slash - card.recpath) : (int)strlen(slash + 1);
}

void TV_SetSileLength(int nSileLength)
{
    if (opened())
        card.silelength = nSileLength;
}

/* Volume */

void TV_SetVolume(int iLevel, int iType)
{
    if (!opened())
        return;
    if (iType < 0 || iType >= 8)
    {
        fail(ERR_ARG);
        return;
    }
    card.volume[iType] = iLevel < 0 ? 0 : iLevel > 15 ? 15 : iLevel;
}

int TV_GetVolume(int iType)
{
    if (!opened())
        return -1;
    if (iType < 0 || iType >= 8)
    {
        fail(ERR_ARG);
        return -1;
    }
    return card.volume[iType];
}

/* Extension phone and mic: there is no extension phone, so it is always on-hook (TRUE). */

int TV_GetTelState(short iChannel)
{
    return channel(iChannel) != NULL;
}

void TV_SetLocalTelSpeed(int iTelSpeed, int bType)
{
    if (!opened())
        return;
    card.telspeed = iTelSpeed;
    card.teltype = bType;
}

int TV_EnableMic(short iChannel, int bEnable)
{
    return set_switch(card.mic, iChannel, bEnable, 1);
}

int TV_EnableMicSpk(short iChannel, int bEnable)
{
    return set_switch(card.micspk, iChannel, bEnable, 0);
}

int TV_EnableEchoCanceller(short iChannel, int bEnable)
{
    return set_switch(card.echo, iChannel, bEnable, 1);
}

int TV_IsMicSpkEnable(void)
{
    if (!opened())
        return 0;
    for (int c = 0; c < CHANNELS; c++)
        if (card.micspk[c])
            return 1;
    return 0;
}
