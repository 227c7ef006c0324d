/*
 * Stands in for Windows' user32.dll, for running Disk Audit under Mono on Linux.
 * Only the functions that Disk Audit calls: the column headers of its lists, which keep the
 * format of each column (where the sort arrow is), and the freeing of shell icons.
 */
#include <stddef.h>
#include <stdint.h>

#define LVM_GETHEADER 0x101F
#define HDM_GETITEM 0x120B
#define HDM_SETITEM 0x120C
#define HDI_FORMAT 0x4

#define MAX_HEADERS 16
#define MAX_COLUMNS 64

typedef struct {
    int mask;
    int cxy;
    char *pszText;
    void *hbm;
    int cchTextMax;
    int fmt;
    int lParam;
    int iImage;
    int iOrder;
} HDITEM;

/* the header of one list; its address is the header's handle */
struct header {
    void *list;
    int format[MAX_COLUMNS];
};

static struct header headers[MAX_HEADERS];

int GdipDisposeImage(void *image);

static struct header *get_header(void *list)
{
    int i;
    for (i = 0; i < MAX_HEADERS; i++)
    {
        if (headers[i].list == NULL)
            headers[i].list = list;
        if (headers[i].list == list)
            return &headers[i];
    }
    return NULL;
}

void *SendMessage(void *window, unsigned msg, void *wParam, void *lParam)
{
    struct header *header = window;
    HDITEM *item = lParam;
    intptr_t column = (intptr_t)wParam;

    switch (msg)
    {
    case LVM_GETHEADER:
        return get_header(window);
    case HDM_GETITEM:
    case HDM_SETITEM:
        if (header == NULL || column < 0 || column >= MAX_COLUMNS)
            return 0;
        if (item->mask & HDI_FORMAT)
        {
            if (msg == HDM_GETITEM)
                item->fmt = header->format[column];
            else
                header->format[column] = item->fmt;
        }
        return (void *)1;
    }
    return 0;
}

int DestroyIcon(void *icon)
{
    GdipDisposeImage(icon);
    return 1;
}
