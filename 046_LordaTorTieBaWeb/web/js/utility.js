// 通用脚本:遮罩对话框、确认操作、全选、跳转、收藏
var EasyMask = {
	open: function (title, html) {
		EasyMask.close();
		var mask = document.createElement("div");
		mask.id = "easymask";
		mask.style.cssText = "position:fixed;left:0;top:0;width:100%;height:100%;background:rgba(0,0,0,0.3);z-index:1000;";
		var box = document.createElement("div");
		box.id = "easymaskbox";
		box.style.cssText = "position:fixed;left:10%;top:8%;width:80%;height:80%;background:#fff;border:1px solid #999;z-index:1001;";
		box.innerHTML = "<div style=\"padding:4px 8px;background:#eee;border-bottom:1px solid #ccc;\"><a href=\"#\" style=\"float:right\" onclick=\"EasyMask.close();return false;\">关闭</a><b></b></div>" + html;
		box.getElementsByTagName("b")[0].appendChild(document.createTextNode(title));
		document.body.appendChild(mask);
		document.body.appendChild(box);
	},
	close: function () {
		var ids = ["easymaskbox", "easymask"];
		for (var i = 0; i < ids.length; i++) {
			var e = document.getElementById(ids[i]);
			if (e) e.parentNode.removeChild(e);
		}
	}
};
function ShowUrlDialog(title, url) {
	EasyMask.open(title, "<iframe src=\"" + url.replace(/"/g, "&quot;") + "\" style=\"width:100%;height:92%;border:0;\"></iframe>");
	return false;
}
function ShowMessageDialog(title, message) {
	alert(message);
}
function UrlActionConfirm(name, url) {
	if (confirm("确定要" + name + "吗?")) location.href = url;
	return false;
}
function FormActionConfirm(name) {
	if (confirm("确定要对选中的项" + name + "吗?")) document.list.submit();
	return false;
}
function SelectAll(box, name) {
	var items = document.getElementsByName(name);
	for (var i = 0; i < items.length; i++) items[i].checked = box.checked;
}
function Go(url) {
	location.href = url;
}
function AddFavorite(url, title) {
	alert("请按 Ctrl+D 收藏: " + title + " " + url);
}
