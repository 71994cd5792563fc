/* Stand-in for Windows' user32.dll: the entry points Dashboard calls, on Xlib.
 * Window handles are X window ids (Mono's Control.Handle is a form's client window).
 * SendMessage posts a ClientMessage with the atom Mono's X11 driver reads as a posted
 * message, so the target form's WndProc gets Msg/WParam/LParam (asynchronously). */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <dlfcn.h>
#include <pthread.h>
#include <stdio.h>
#include <string.h>
#include <stdlib.h>

static Display *dpy;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int (*old_handler)(Display *, XErrorEvent *);

static int ignore_error(Display *d, XErrorEvent *e) { return 0; }

/* Opens the connection once and makes X errors of this call harmless (a stale window). */
static Display *begin(void)
{
	pthread_mutex_lock(&lock);
	if (!dpy)
		dpy = XOpenDisplay(NULL);
	old_handler = XSetErrorHandler(ignore_error);
	return dpy;
}

static void end(void)
{
	if (dpy)
		XSync(dpy, False);
	XSetErrorHandler(old_handler);
	pthread_mutex_unlock(&lock);
}

static int has_title(Window w, const char *title)
{
	Atom type, net_name = XInternAtom(dpy, "_NET_WM_NAME", False);
	int format, match = 0;
	unsigned long n, after;
	unsigned char *data = NULL;
	char *name = NULL;

	if (XGetWindowProperty(dpy, w, net_name, 0, 1024, False, AnyPropertyType, &type, &format,
			&n, &after, &data) == Success && data) {
		match = strcmp((char *)data, title) == 0;
		XFree(data);
	}
	if (!match && XFetchName(dpy, w, &name) && name) {
		match = strcmp(name, title) == 0;
		XFree(name);
	}
	return match;
}

/* Depth-first from w: the first window titled `title`, answered by its first child. */
static Window find_titled(Window w, const char *title)
{
	Window root, parent, *children = NULL, found = 0;
	unsigned int n, i;

	if (!XQueryTree(dpy, w, &root, &parent, &children, &n))
		return 0;
	for (i = 0; i < n && !found; i++) {
		if (has_title(children[i], title)) {
			Window r2, p2, *inner = NULL;
			unsigned int m;
			if (XQueryTree(dpy, children[i], &r2, &p2, &inner, &m) && m > 0)
				found = inner[0];
			else
				found = children[i];
			if (inner)
				XFree(inner);
		} else
			found = find_titled(children[i], title);
	}
	if (children)
		XFree(children);
	return found;
}

unsigned int FindWindow(const char *className, const char *windowName)
{
	Window w = 0;
	if (begin() && windowName)
		w = find_titled(DefaultRootWindow(dpy), windowName);
	end();
	return (unsigned int)w;
}

typedef struct { int left, top, right, bottom; } RECT;

int GetWindowRect(int hwnd, RECT *rc)
{
	XWindowAttributes a;
	Window child;
	int x, y, ok = 0;

	if (begin() && XGetWindowAttributes(dpy, (Window)hwnd, &a) &&
			XTranslateCoordinates(dpy, (Window)hwnd, a.root, 0, 0, &x, &y, &child)) {
		rc->left = x;
		rc->top = y;
		rc->right = x + a.width;
		rc->bottom = y + a.height;
		ok = 1;
	}
	end();
	return ok;
}

int SendMessage(int hwnd, int msg, int wParam, int lParam)
{
	XEvent ev;

	if (begin()) {
		memset(&ev, 0, sizeof ev);
		ev.xclient.type = ClientMessage;
		ev.xclient.display = dpy;
		ev.xclient.window = (Window)hwnd;
		ev.xclient.message_type = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
		ev.xclient.format = 32;
		ev.xclient.data.l[0] = hwnd;
		ev.xclient.data.l[1] = msg;
		ev.xclient.data.l[2] = wParam;
		ev.xclient.data.l[3] = lParam;
		XSendEvent(dpy, (Window)hwnd, False, NoEventMask, &ev);
	}
	end();
	return 0;
}

static Window parent_of(Window w)
{
	Window root, parent = 0, *children = NULL;
	unsigned int n;

	if (XQueryTree(dpy, w, &root, &parent, &children, &n) && children)
		XFree(children);
	return parent;
}

static Window cover;

/* The control's outer window (the handle's parent, the one Mono moves) changes parents: parent 0
 * puts it on the root at the same place on the screen, override-redirect so that a window manager
 * leaves it alone; another handle puts it back into that window, at the same x and y, which Mono
 * gave it as the control's location. Answers the previous parent.
 * Windows keeps the capture of a window across SetParent; here the unmapping that reparenting does
 * ends Mono's pointer grab. So while the left button is held (a drag), an input-only cover under
 * the pointer keeps the bar's other windows from seeing it until the window is put back, and Mono
 * is told that its capture is gone and given a button-down, on which it grabs the pointer again. */
unsigned int SetParent(unsigned int window, unsigned int parent)
{
	Window outer, prev = 0, child;
	XSetWindowAttributes sa;
	XWindowAttributes a;
	unsigned int held = 0;
	int x, y, px, py;

	sa.override_redirect = parent == 0;
	if (begin() && (outer = parent_of((Window)window)) && XGetWindowAttributes(dpy, outer, &a)) {
		prev = parent_of(outer);
		if (parent == 0 && XTranslateCoordinates(dpy, outer, a.root, 0, 0, &x, &y, &child)) {
			XQueryPointer(dpy, a.root, &child, &child, &px, &py, &px, &py, &held);
			held &= Button1Mask;
			if (held && !cover) {
				cover = XCreateWindow(dpy, a.root, px - a.width / 2, py - a.height / 2, a.width,
					a.height, 0, 0, InputOnly, CopyFromParent, CWOverrideRedirect, &sa);
				XMapRaised(dpy, cover);
			}
			XChangeWindowAttributes(dpy, outer, CWOverrideRedirect, &sa);
			XReparentWindow(dpy, outer, a.root, x, y);
		} else if (parent != 0) {
			if (cover)
				XDestroyWindow(dpy, cover);
			cover = 0;
			XReparentWindow(dpy, outer, (Window)parent, a.x, a.y);
			XChangeWindowAttributes(dpy, outer, CWOverrideRedirect, &sa);
		}
	}
	end();
	if (held) {
		SendMessage(window, 0x215 /* WM_CAPTURECHANGED */, 0, 0);
		SendMessage(window, 0x201 /* WM_LBUTTONDOWN */, 1 /* MK_LBUTTON */, 0);
	}
	return (unsigned int)prev;
}

int BringWindowToTop(unsigned int window)
{
	if (begin())
		XRaiseWindow(dpy, (Window)window);
	end();
	return dpy != NULL;
}

int AnimateWindow(void *hwnd, unsigned int time, unsigned int flags)
{
	return 1;
}

int ExitWindowsEx(int flags, int reason)
{
	printf("user32: ExitWindowsEx(flags=%d,reason=%d)\n", flags, reason);
	fflush(stdout);
	return 1;
}

/* An icon handle from Mono's Bitmap.GetHicon is a GDI+ image, which libgdiplus releases. */
int DestroyIcon(void *hIcon)
{
	static int (*dispose)(void *);
	if (!dispose)
		dispose = (int (*)(void *))dlsym(dlopen("libgdiplus.so.0", RTLD_LAZY), "GdipDisposeImage");
	return dispose && dispose(hIcon) == 0;
}
