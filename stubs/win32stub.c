/* Plain stand-in for the Windows API (user32.dll and gdi32.dll) on machines that have none, such
   as Mono on Linux: it exports only the seven functions that PerPixelAlphaForm calls. It is no
   desktop compositor and draws nothing: it hands out device context handles, keeps which object
   each one has selected, and reports every UpdateLayeredWindow call on standard error.
   AlphaBG.dll.config maps user32.dll and gdi32.dll to it under Mono; Windows ignores that file. */
#include <stdint.h>
#include <stdio.h>

typedef struct { int32_t x, y; } POINT;
typedef struct { int32_t cx, cy; } SIZE;
typedef struct { uint8_t BlendOp, BlendFlags, SourceConstantAlpha, AlphaFormat; } BLENDFUNCTION;

#define MAX_DCS 64

/* Slot i is DC handle i + 1; a free slot has in_use 0. */
static struct { int in_use; void *selected; } dcs[MAX_DCS];

static void *new_dc(void)
{
	for (int i = 0; i < MAX_DCS; i++)
		if (!dcs[i].in_use) {
			dcs[i].in_use = 1;
			dcs[i].selected = NULL;
			return (void *)(intptr_t)(i + 1);
		}
	return NULL;
}

static int free_dc(void *hdc)
{
	intptr_t i = (intptr_t)hdc - 1;
	if (i < 0 || i >= MAX_DCS || !dcs[i].in_use) return 0;
	dcs[i].in_use = 0;
	return 1;
}

void *GetDC(void *hwnd) { (void)hwnd; return new_dc(); }
int ReleaseDC(void *hwnd, void *hdc) { (void)hwnd; return free_dc(hdc); }
void *CreateCompatibleDC(void *hdc) { (void)hdc; return new_dc(); }
int DeleteDC(void *hdc) { return free_dc(hdc); }
int DeleteObject(void *obj) { return obj != NULL; }

void *SelectObject(void *hdc, void *obj)
{
	intptr_t i = (intptr_t)hdc - 1;
	if (i < 0 || i >= MAX_DCS || !dcs[i].in_use) return NULL;
	void *old = dcs[i].selected;
	dcs[i].selected = obj;
	return old;
}

int UpdateLayeredWindow(void *hwnd, void *hdcDst, POINT *pptDst, SIZE *psize, void *hdcSrc,
                        POINT *pptSrc, uint32_t crKey, BLENDFUNCTION *pblend, uint32_t dwFlags)
{
	(void)hdcDst; (void)hdcSrc; (void)pptSrc; (void)crKey; (void)dwFlags;
	fprintf(stderr, "UpdateLayeredWindow hwnd=%p pos=%d,%d size=%dx%d alpha=%u\n", hwnd,
	        pptDst->x, pptDst->y, psize->cx, psize->cy, pblend->SourceConstantAlpha);
	return 1;
}
