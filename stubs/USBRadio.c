/* Stand-in for the USB FM tuner's driver library USBRadio.dll: a simulated tuner, no device.
   Frequencies are in kHz (98100 is 98.1 MHz). */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

typedef struct
{
    int freq;
    int stereo;
    const char *ps; /* programme service name, 8 characters; NULL where no RDS is sent */
    const char *rt; /* radio text */
} station;

/* In ascending order of frequency, which SeekStation relies on. */
static const station stations[] =
{
    { 88500, 1, "CLASSICS", "Bach: Goldberg Variations" },
    { 98100, 1, "ROCKWAVE", "Now playing: Night Drive        " },
    { 101700, 0, NULL, NULL },
    { 104300, 1, "NEWS    ", "..." },
};
static const int count = sizeof stations / sizeof stations[0];

static int on, muted, freq = 87500;

static const station *tuned(void)
{
    for (int i = 0; on && i < count; i++)
        if (stations[i].freq == freq)
            return &stations[i];
    return NULL;
}

static int copy_field(const char *field, char *buffer, short *length)
{
    if (field == NULL || *length <= 0)
        return 0;
    short n = (short)strnlen(field, *length - 1);
    memcpy(buffer, field, n);
    buffer[n] = '\0';
    *length = n;
    return 1;
}

int HWInit(void) { on = 1; return 1; }

int HWDeInit(void) { on = 0; return 1; }

int GetCurrStation(void) { return on ? freq : 0; }

int FMTune(int frequency)
{
    if (on)
        freq = frequency;
    return on;
}

int64_t SeekStation(int seekUp)
{
    if (!on)
        return 0;
    int found = freq;
    for (int i = 0; i < count; i++)
    {
        if (seekUp && stations[i].freq > freq)
        {
            found = stations[i].freq;
            break;
        }
        if (!seekUp && stations[i].freq < freq)
            found = stations[i].freq;
    }
    freq = found;
    return freq;
}

int IsStereo(void)
{
    const station *s = tuned();
    return s != NULL && s->stereo;
}

void SetMute(int mute)
{
    muted = mute != 0;
    fputs(muted ? "audio muted\n" : "audio on\n", stderr);
}

/* For the tests alone: reads the mute state back. */
int IsMuted(void) { return muted; }

int VB_GetRDSPS(char *buffer, short *length)
{
    const station *s = tuned();
    return copy_field(s ? s->ps : NULL, buffer, length);
}

int VB_GetRDSText(char *buffer, short *length)
{
    const station *s = tuned();
    return copy_field(s ? s->rt : NULL, buffer, length);
}
