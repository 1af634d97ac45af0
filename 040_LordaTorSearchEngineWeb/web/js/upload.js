/* 上传前检查文件扩展名，合格才启用上传按钮 */
function CheckUpload(id, extensions) {
    var name = $(id).value.toLowerCase();
    var extension = name.substring(name.lastIndexOf(".") + 1);
    var ok = ("," + extensions + ",").indexOf("," + extension + ",") > -1;
    $("upload").disabled = !ok;
    if (!ok) { ShowMessageDialog("提示", "只能上传 " + extensions + " 文件"); }
}
