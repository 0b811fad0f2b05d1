// Browser-side helpers called from the client through IJSRuntime.

// Print(headerId, contentId?): prints one element (contentId, else headerId) in a hidden iframe
// carrying the page's style sheets; the header, hidden on screen, is shown in print.
window.Print = function (headerId, contentId) {
    var id = contentId || headerId;
    var all = Array.prototype.filter.call(document.querySelectorAll('[id]'), function (e) { return e.id === id; });
    var inDialog = all.filter(function (e) { return e.closest('.mud-dialog'); });
    var el = inDialog.length ? inDialog[inDialog.length - 1] : all[0];
    if (!el) return;
    var styles = Array.prototype.map.call(
        document.querySelectorAll('link[rel="stylesheet"], style'), function (s) { return s.outerHTML; }).join('');
    var frame = document.createElement('iframe');
    frame.setAttribute('aria-hidden', 'true');
    frame.style.cssText = 'position:fixed;right:0;bottom:0;width:0;height:0;border:0;visibility:hidden';
    frame.onload = function () {
        var w = frame.contentWindow;
        w.addEventListener('afterprint', function () { setTimeout(function () { frame.remove(); }, 0); });
        w.focus();
        w.print();
    };
    frame.srcdoc = '<!DOCTYPE html><html><head><meta charset="utf-8"><base href="' + document.baseURI + '">' + styles +
        '<style>#' + CSS.escape(headerId) + '{display:block !important}</style></head><body>' + el.outerHTML + '</body></html>';
    document.body.appendChild(frame);
};

// Download({ byteArray: base64, fileName, mimeType }): saves the bytes as a file.
window.Download = function (options) {
    var bin = atob(options.byteArray || '');
    var bytes = new Uint8Array(bin.length);
    for (var i = 0; i < bin.length; i++) bytes[i] = bin.charCodeAt(i);
    var url = URL.createObjectURL(new Blob([bytes], { type: options.mimeType || 'application/octet-stream' }));
    var a = document.createElement('a');
    a.href = url;
    a.download = options.fileName || 'download';
    a.style.display = 'none';
    document.body.appendChild(a);
    a.click();
    a.remove();
    setTimeout(function () { URL.revokeObjectURL(url); }, 1000);
};

// LoadDatePicker(elementId): attaches the Nepali date picker (@sajanm/nepali-date-picker 5,
// HTMLElement.prototype.NepaliDatePicker) to the input; a picked date is written as YYYY/MM/DD
// and announced with a bubbling change event, the only event MudTextField listens to.
window.LoadDatePicker = function (elementId) {
    var input = document.getElementById(elementId);
    if (!input || input.dataset.ndpLoaded || typeof input.NepaliDatePicker !== 'function') return;
    input.dataset.ndpLoaded = 'true';
    if (!document.getElementById('ndp-over-dialogs')) {
        // The picker is appended to <body> with z-index 1000, below MudBlazor dialogs (1400).
        var s = document.createElement('style');
        s.id = 'ndp-over-dialogs';
        s.textContent = '.ndp-container{z-index:2000}';
        document.head.appendChild(s);
    }
    input.NepaliDatePicker({
        dateFormat: 'YYYY/MM/DD',
        onSelect: function (date) {
            input.value = date.value;
            input.dispatchEvent(new Event('change', { bubbles: true }));
        }
    });
};
