// 首页图片轮换:页面给出 MaxScreen、CurScreen 和 Switcher[n]['title'|'stitle'|'link']
function switchPic(n) {
	for (var i = 1; i <= MaxScreen; i++) {
		var e = document.getElementById("Switch_" + i);
		if (e) e.style.display = (i == n ? "" : "none");
	}
	var t = document.getElementById("SwitchTitle");
	if (t && Switcher[n]) t.innerHTML = "<a href=\"" + Switcher[n]['link'] + "\" target=\"_blank\">" + Switcher[n]['stitle'] + "</a> " + Switcher[n]['title'];
	CurScreen = n;
}
function reSwitchPic() {
	switchPic(CurScreen >= MaxScreen ? 1 : CurScreen + 1);
	refreshSwitchTimer = setTimeout('reSwitchPic();', 3000);
}
function pauseSwitch() { clearTimeout(refreshSwitchTimer); }
function goonSwitch() { clearTimeout(refreshSwitchTimer); refreshSwitchTimer = setTimeout('reSwitchPic();', 3000); }
