// 选择模板文件或图片：在页内的对话框（iframe）中打开 selectfile.ashx 或 listfile.ashx，
// 其中页面的 F() 调用本页的 FileSelected(路径[, 网址]) 交回所选文件。
var DefaultPath = "";
var SelectPathInput = null;
function OpenSelectDialog(url) {
    CloseSelectDialog();
    var div = document.createElement("div");
    div.id = "selectdialog";
    div.className = "selectdialog";
    div.innerHTML = "<div><button type=\"button\" onclick=\"CloseSelectDialog()\">关闭</button></div><iframe src=\"" + url + "\" frameborder=\"0\"></iframe>";
    document.body.appendChild(div);
}
function CloseSelectDialog() {
    var div = $("selectdialog");
    if (div) { div.parentNode.removeChild(div); }
}
function FileSelected(path, url) {
    SelectPathInput.value = decodeURI(path);
    if (url && $(SelectPathInput.id + "container")) {
        $(SelectPathInput.id + "container").innerHTML = "<a href=\"" + url + "\" target=\"_blank\"><img src=\"" + url + "\" class=\"smallimage\"/></a>";
    }
    CloseSelectDialog();
}
// 模板路径相对于 app_data/template/。
function SelectTemplatePath(input) {
    SelectPathInput = input;
    OpenSelectDialog("selectfile.ashx?rootpath=" + encodeURIComponent(":app_data/template/") + "&extension=.esp");
}
// serverType 1 为图片服务器（ImageServerID），2 为音视频（MediaServerID），其他为附件（OtherServerID）；
// isLocate 为 true 时打开当前图片所在的文件夹。
function SelectImagePath(input, maxImageWidth, maxImageHeight, serverType, isLocate) {
    SelectPathInput = input;
    var serverID = serverType == 2 ? MediaServerID : serverType == 1 || serverType == null ? ImageServerID : OtherServerID;
    var path = DefaultPath;
    if (isLocate && input.value.indexOf("}") > -1) {
        path = input.value.substr(input.value.indexOf("}") + 1);
        path = path.substr(0, path.lastIndexOf("/") + 1);
    }
    OpenSelectDialog("listfile.ashx?siteid=" + SiteID + "&serverid=" + serverID + "&path=" + encodeURIComponent(path)
        + (serverType == 1 || serverType == null ? "&extension=jpg,jpeg,gif,png,bmp" : "")
        + "&maximagewidth=" + (maxImageWidth || "") + "&maximageheight=" + (maxImageHeight || "")
        + "&watermarkmode=" + (typeof DefaultWatermarkMode == "undefined" ? "" : DefaultWatermarkMode));
}
function ClearImagePath(input) {
    input.value = "";
    if ($(input.id + "container")) { $(input.id + "container").innerHTML = ""; }
}
