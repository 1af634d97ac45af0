/* 搜索引擎管理脚本 */
var _selectFileTarget = null;
function SelectFile(id, url) {
    _selectFileTarget = id;
    var dialog = $("filedialog");
    if (!dialog) {
        dialog = document.createElement("iframe");
        dialog.id = "filedialog";
        dialog.style.cssText = "position:absolute;left:20px;top:20px;width:640px;height:420px;background:#fff;border:1px solid #999";
        document.body.appendChild(dialog);
    }
    dialog.src = url;
}
function SelectImageFile(id) { SelectFile(id, "listfile.ashx?extensions=" + encodeURIComponent(".gif,.jpg,.jpeg,.bmp,.png")); }
function SelectLinkFile(id) { SelectFile(id, "listfile.ashx"); }
/* 文件管理页(listfile.ashx)选中文件后回调 */
function FileSelected(path) { $(_selectFileTarget).value = path; document.body.removeChild($("filedialog")); }
function FormActionConfirm(title) { if (confirm("确定要" + title + "吗?")) { document.list.submit(); } }
function CheckAddDirectory() { return document.list.directoryname.value.replace(/\s/g, "") != ""; }
function GoProvince() { var p = $("provinceid2").value; location.href = p == "0" ? "?" : "?provinceid=" + p; }
function GoCity() { var c = $("cityid2").value; location.href = c == "0" ? "?provinceid=" + $("provinceid2").value : "?cityid=" + c; }
function CollectInfos() { location.href = "?_action=collectinfos&provinceid=" + $("provinceid2").value + "&cityid=" + $("cityid2").value; }
function CheckInfo() { return true; }
function CheckInfoSource() { return true; }
function CheckSetting() { return true; }
