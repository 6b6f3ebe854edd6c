/*
 * Stand-in for the Windows host's gdi32: the four entry points DxPlay's NativeMethods uses, for its
 * overlay hand-over to the video renderer. Built by DxPlay/DxPlay.csproj with the machine's C
 * compiler and mapped for DxPlay.dll by DxPlay.dll.config (Mono dllmap).
 * A memory device context is a block whose first word is the object selected into it; the renderer
 * stand-in (stubs/DirectShowLib/VideoMixingRenderer9.cs) reads the bitmap from there. Under Mono a
 * bitmap handle from Bitmap.GetHbitmap is a libgdiplus image, so DeleteObject frees it there.
 */
#include <stdlib.h>
#include <dlfcn.h>

typedef struct
{
    void *selected;
} MemoryDC;

void *CreateCompatibleDC(void *hdc)
{
    return calloc(1, sizeof(MemoryDC));
}

int DeleteDC(void *hdc)
{
    free(hdc);
    return hdc != NULL;
}

void *SelectObject(void *hdc, void *hgdiobj)
{
    MemoryDC *dc = (MemoryDC *)hdc;
    void *previous = dc->selected;
    dc->selected = hgdiobj;
    return previous;
}

int DeleteObject(void *hObject)
{
    static int (*disposeImage)(void *);
    if (disposeImage == NULL)
    {
        void *gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY);
        disposeImage = gdiplus != NULL ? (int (*)(void *))dlsym(gdiplus, "GdipDisposeImage") : NULL;
    }
    return hObject != NULL && disposeImage != NULL && disposeImage(hObject) == 0;
}
