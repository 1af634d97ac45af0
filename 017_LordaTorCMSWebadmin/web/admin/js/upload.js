// 上传：选择文件后检查扩展名（extension 为逗号分隔的允许扩展名，空为不限），通过后启用上传按钮。
function CheckUpload(id, extension) {
    var name = $(id).value, ok = name != "";
    if (ok && extension) {
        var ext = name.substr(name.lastIndexOf(".") + 1).toLowerCase();
        ok = ("," + extension.toLowerCase() + ",").indexOf("," + ext + ",") > -1;
        if (!ok) { alert("只能上传以下类型的文件:" + extension); }
    }
    $("upload").disabled = !ok;
}
