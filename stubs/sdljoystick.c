/* Stand-in for the joystick part of SDL 1.2, for runs on machines without a joystick.
 * It holds only the calls Nodes/src/SdlNative.cs imports from "SDL.DLL".
 * The sticks come from the text file named by $MELLENIA_JOYSTICK_FILE, read again at
 * SDL_JoystickUpdate; one stick per line, four fields split by '|':
 *     name | axes (-32768..32767) | buttons (0/1) | hats (1 up, 2 right, 4 down, 8 left)
 *     Stand-in stick | 32767 0 -32768 | 1 0 0 | 0 8
 * Lines starting with '#' are skipped. No file (or no variable): no joysticks. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAXJ 8
#define MAXN 64

typedef struct { char name[128]; int naxes, nbuttons, nhats; short axes[MAXN]; unsigned char buttons[MAXN], hats[MAXN]; } Stick;
static Stick sticks[MAXJ];
static int count;

static int fields(char *s, int *out, int max) {
    int n = 0; char *end;
    while (n < max) { long v = strtol(s, &end, 10); if (end == s) break; out[n++] = (int)v; s = end; }
    return n;
}

static void load(void) {
    const char *path = getenv("MELLENIA_JOYSTICK_FILE");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[1024];
    count = 0;
    if (!f) return;
    while (count < MAXJ && fgets(line, sizeof line, f)) {
        char *part[4] = { line, NULL, NULL, NULL }; int v[MAXN], i, k;
        Stick *j = &sticks[count];
        if (line[0] == '#' || line[0] == '\n') continue;
        for (k = 1; k < 4 && part[k - 1] && (part[k] = strchr(part[k - 1], '|')); k++) *part[k]++ = 0;
        memset(j, 0, sizeof *j);
        sscanf(line, " %127[^\n]", j->name);
        for (i = (int)strlen(j->name); i > 0 && j->name[i - 1] == ' '; i--) j->name[i - 1] = 0;
        if (part[1]) { j->naxes = fields(part[1], v, MAXN); for (i = 0; i < j->naxes; i++) j->axes[i] = (short)v[i]; }
        if (part[2]) { j->nbuttons = fields(part[2], v, MAXN); for (i = 0; i < j->nbuttons; i++) j->buttons[i] = (unsigned char)v[i]; }
        if (part[3]) { j->nhats = fields(part[3], v, MAXN); for (i = 0; i < j->nhats; i++) j->hats[i] = (unsigned char)v[i]; }
        count++;
    }
    fclose(f);
}

int SDL_Init(unsigned int flags) { (void)flags; load(); return 0; }
int SDL_NumJoysticks(void) { return count; }
void *SDL_JoystickOpen(int i) { return i >= 0 && i < count ? &sticks[i] : NULL; }
void SDL_JoystickClose(void *j) { (void)j; }
const char *SDL_JoystickName(int i) { return i >= 0 && i < count ? sticks[i].name : NULL; }
void SDL_JoystickUpdate(void) { load(); }
int SDL_JoystickNumAxes(void *j) { return ((Stick *)j)->naxes; }
int SDL_JoystickNumButtons(void *j) { return ((Stick *)j)->nbuttons; }
int SDL_JoystickNumHats(void *j) { return ((Stick *)j)->nhats; }
short SDL_JoystickGetAxis(void *j, int a) { Stick *s = j; return a >= 0 && a < s->naxes ? s->axes[a] : 0; }
unsigned char SDL_JoystickGetButton(void *j, int b) { Stick *s = j; return b >= 0 && b < s->nbuttons ? s->buttons[b] : 0; }
unsigned char SDL_JoystickGetHat(void *j, int h) { Stick *s = j; return h >= 0 && h < s->nhats ? s->hats[h] : 0; }
