/* Stand-in for Windows' user32.dll: the window calls the exchange utility makes at start, answered as they mean
   on this machine. There is no Windows window manager here, so FindWindow finds no window (0) and ShowWindow has
   no window to show (FALSE). */

int FindWindow(const char *className, const char *windowName) { (void)className; (void)windowName; return 0; }

int ShowWindow(int hWnd, int nCmdShow) { (void)hWnd; (void)nCmdShow; return 0; }
