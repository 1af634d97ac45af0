// 前台页面脚本
function ListBoard() { location.href = "listboard.ashx"; }
function ListBoardMember(boardID) { return ShowUrlDialog("会员", "listboardmember.ashx?boardid=" + boardID); }
function AboutBoardMember(boardID) { return ShowUrlDialog("会员特权", "aboutboardmember.ashx?boardid=" + boardID); }
function ApplyBoardMember(boardID) { return ShowUrlDialog("申请加入", "applyboardmember.ashx?boardid=" + boardID); }
function ApplyBoardManager(boardID) { return ShowUrlDialog("申请吧主", "applyboardmanager.ashx?boardid=" + boardID); }
function AboutApplyBoardManager(boardID) { return ShowUrlDialog("申请吧主", "aboutapplyboardmanager.ashx?boardid=" + boardID); }
function ToAddTopic() { if (document.topic && document.topic.title) document.topic.title.focus(); }
function CheckTopic() {
	if (document.topic.title.value.replace(/\s/g, "") == "") { alert("标题不能为空"); return false; }
	return true;
}
function CheckAddBoard() { return true; }
function CheckApplyBoardMember() { return true; }
function CheckApplyBoardManager() { return true; }
// 选择本吧文件:打开文件列表,选中后填入 id 指定的输入框
var _fileTargetID = null;
function SelectFile(id, boardID, extensions) {
	_fileTargetID = id;
	return ShowUrlDialog("选择文件", "listboardfile.ashx?boardid=" + boardID + "&extensions=" + extensions);
}
function SelectImageFile(id, boardID) { return SelectFile(id, boardID, "gif,jpg,jpeg,bmp,png"); }
function SelectLinkFile(id, boardID) { return SelectFile(id, boardID, ""); }
function SelectMediaFile(id, boardID) { return SelectFile(id, boardID, "swf,asf,wmv,mpeg,wma,mp3"); }
function FileSelected(path) {
	if (_fileTargetID) document.getElementById(_fileTargetID).value = path;
	EasyMask.close();
}
// 轮换显示容器中的子元素
function PlayImage(id) {
	var box = document.getElementById(id);
	if (!box) return;
	var items = [];
	for (var i = 0; i < box.childNodes.length; i++) if (box.childNodes[i].nodeType == 1) items.push(box.childNodes[i]);
	if (items.length < 2) return;
	var current = 0;
	for (var i = 0; i < items.length; i++) if (items[i].style.display != "none") { current = i; break; }
	for (var i = 0; i < items.length; i++) items[i].style.display = "none";
	items[(current + 1) % items.length].style.display = "";
}
function PlayAdvertisement(id) { PlayImage(id); }
