/*
 * 代用品 (stand-in): Windows の user32.dll と gdi32.dll のうち、Form1.PutEnhMetafileOnClipboard が
 * 呼ぶ 6 関数だけを、Windows 以外 (Mono) で動かすための小さな置き換えです。
 * 一つのプロセスの中のクリップボードとして振る舞い、Windows のクリップボードや
 * 拡張メタファイルの中身そのものは扱いません。Ponta.exe.config がこのライブラリを指します。
 */
#include <stdlib.h>

#define MAX_FORMAT 32

typedef int BOOL;

/* クリップボード: 開いているかどうかと、形式ごとのハンドル */
static int clip_open = 0;
static unsigned int clip_format[MAX_FORMAT];
static void *clip_data[MAX_FORMAT];
static int clip_count = 0;

/* CopyEnhMetaFile が作った写しの一覧 */
struct copy {
	void *source;
	struct copy *next;
};
static struct copy *copies = NULL;

BOOL DeleteEnhMetaFile(void *hemf);

BOOL OpenClipboard(void *hWndNewOwner)
{
	if (clip_open)
		return 0;
	clip_open = 1;
	return 1;
}

BOOL EmptyClipboard(void)
{
	int i;

	if (!clip_open)
		return 0;
	/* 貼られていた写しはクリップボードのものなので消す */
	for (i = 0; i < clip_count; i++)
		DeleteEnhMetaFile(clip_data[i]);
	clip_count = 0;
	return 1;
}

void *SetClipboardData(unsigned int uFormat, void *hMem)
{
	int i;

	if (!clip_open)
		return NULL;
	for (i = 0; i < clip_count && clip_format[i] != uFormat; i++)
		;
	if (i == MAX_FORMAT)
		return NULL;
	if (i == clip_count)
		clip_count++;
	clip_format[i] = uFormat;
	clip_data[i] = hMem;
	return hMem;
}

BOOL CloseClipboard(void)
{
	if (!clip_open)
		return 0;
	clip_open = 0;
	return 1;
}

void *CopyEnhMetaFile(void *hemfSrc, const char *lpszFile)
{
	struct copy *c;

	if (hemfSrc == NULL)
		return NULL;
	c = malloc(sizeof *c);
	if (c == NULL)
		return NULL;
	c->source = hemfSrc;
	c->next = copies;
	copies = c;
	return c;
}

BOOL DeleteEnhMetaFile(void *hemf)
{
	struct copy **p;

	for (p = &copies; *p != NULL; p = &(*p)->next) {
		if (*p == hemf) {
			*p = (*p)->next;
			free(hemf);
			return 1;
		}
	}
	return 0;
}
