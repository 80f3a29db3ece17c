// Shared client code of the Seltefen pages: sending commands, live widget updates over the
// WebSocket, and relative times.

// Sends a command to /api/Cmd (the links that Utils.CommandItemToJSUrl builds call this). It
// returns nothing: a javascript: link whose code gives a value replaces the page with it.
function sendCmd(type, command, value, deviceId, extraArgs) {
    $.ajax({
        url: "/api/Cmd",
        type: "POST",
        contentType: "application/json",
        data: JSON.stringify({ Type: type, Command: command, Value: String(value), DeviceID: deviceId || "0", ExtraArgs: extraArgs || {} })
    });
}

// Reloads the named widgets from /Frontend/RenderWidget in place of their .widgetidN boxes.
function UpdateWidgets(ids) {
    $.each(ids, function (i, id) { loadWidget(id); });
}

// Renders one widget again (args go to RenderWidget, e.g. a chart range or "loadimage").
function loadWidget(id, args) {
    if (!$(".widgetid" + id).length) return;
    $.get("/Frontend/RenderWidget?" + $.param({ id: id, args: args || [] }, true), function (html) {
        $(".widgetid" + id).each(function () {
            var box = $($.parseHTML(html, document, true));
            $(this).replaceWith(box);
            formatRelativeTimes(box);
        });
    });
}

// The server sends "javascript:<code>" (e.g. UpdateWidgets([3,7]);) to every open page.
function connectWidgetSocket() {
    var socket = new WebSocket((location.protocol === "https:" ? "wss://" : "ws://") + location.host + "/ws");
    socket.onmessage = function (e) {
        if (typeof e.data === "string" && e.data.indexOf("javascript:") === 0) {
            (new Function(e.data.substring("javascript:".length)))();
        }
    };
    socket.onclose = function () { setTimeout(connectWidgetSocket, 5000); };
}

// Shows data-isodate of every .torelativetime as "vor 5 Minuten".
function formatRelativeTimes(root) {
    $(".torelativetime", root || document).each(function () {
        var date = new Date($(this).data("isodate"));
        if (isNaN(date)) return;
        var s = Math.round((Date.now() - date.getTime()) / 1000);
        var text = s < 60 ? "vor " + Math.max(s, 0) + " Sekunden"
            : s < 3600 ? "vor " + Math.round(s / 60) + " Minuten"
            : s < 86400 ? "vor " + Math.round(s / 3600) + " Stunden"
            : "vor " + Math.round(s / 86400) + " Tagen";
        $(this).attr("title", $(this).text()).text(text);
    });
}

$(function () {
    formatRelativeTimes();
    if ($(".widget").length) connectWidgetSocket();
});
