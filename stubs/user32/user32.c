/* Stand-in for the two Windows user32 calls the adapter makes (ShowWindow, SetForegroundWindow).
   Mono has no user32 here; no window system is driven, so each call reports that nothing was done. */
int ShowWindow(void *hWnd, int nCmdShow) { (void)hWnd; (void)nCmdShow; return 0; }
int SetForegroundWindow(void *hWnd) { (void)hWnd; return 0; }
