// 树形菜单（dTree 的用法）：节点由本页的 _action=getchildren&_parentid=ID 取得，
// 返回 [[ID,'名称',子节点数,'网址','图标','展开图标'],...]；_action=getlocation&_id=ID 返回从根到该节点的 ID 路径。
var baseurl;
function dTree(objName, containerID, name) {
    this.obj = objName;
    this.container = containerID;
    this.config = { target: null, openedID: null, selectedID: null };
    this.nodes = {};
    this.root = null;
}
dTree.prototype.url = function (query) {
    var base = baseurl;
    if (!base) {
        base = window.location.pathname.substr(window.location.pathname.lastIndexOf("/") + 1) + "?";
        var search = window.location.search.replace(/^\?/, "").split("&");
        for (var i = 0; i < search.length; i++) {
            if (search[i] != "" && !/^(_action|_parentid|_id)=/.test(search[i])) { base += search[i] + "&"; }
        }
    }
    return base + query;
};
dTree.prototype.add = function (id, pid, name, isOpen, url, icon, iconOpen, childCount) {
    var node = { id: id, pid: pid, name: name, url: url, icon: icon, iconOpen: iconOpen, childCount: childCount == null ? 1 : childCount, children: [], loaded: false, open: false };
    this.nodes[id] = node;
    if (pid == -1) { this.root = node; } else if (this.nodes[pid]) { this.nodes[pid].children.push(node); }
    return node;
};
dTree.prototype.show = function () {
    var html = "<div class=\"dtree\" id=\"" + this.obj + "_" + this.root.id + "\"></div>";
    $(this.container).innerHTML = html;
    this.render(this.root);
};
dTree.prototype.render = function (node) {
    var div = $(this.obj + "_" + node.id);
    if (!div) { return; }
    var html = "<div class=\"dTreeNode\">";
    if (node.pid != -1 && node.childCount > 0) {
        html += "<a href=\"javascript:" + this.obj + ".toggle(" + node.id + ")\" class=\"toggle\">" + (node.open ? "-" : "+") + "</a>";
    } else {
        html += "<span class=\"toggle\">&nbsp;</span>";
    }
    if (node.icon) { html += "<img src=\"images/" + (node.open ? node.iconOpen || node.icon : node.icon) + "\" alt=\"\"/>"; }
    if (node.url) {
        html += "<a id=\"s" + this.obj + node.id + "\" class=\"" + (this.config.selectedID == node.id && node.pid != -1 ? "nodeSel" : "node") + "\" href=\"" + node.url + "\"" + (this.config.target ? " target=\"" + this.config.target + "\"" : "") + " onclick=\"" + this.obj + ".select(" + node.id + ")\">" + node.name + "</a>";
    } else {
        html += "<span class=\"node\">" + node.name + "</span>";
    }
    html += "</div><div class=\"clip\" style=\"display:" + (node.open || node.pid == -1 ? "block" : "none") + "\">";
    for (var i = 0; i < node.children.length; i++) { html += "<div id=\"" + this.obj + "_" + node.children[i].id + "\"></div>"; }
    html += "</div>";
    div.innerHTML = html;
    for (var j = 0; j < node.children.length; j++) { this.render(node.children[j]); }
};
dTree.prototype.select = function (id) {
    var old = $("s" + this.obj + this.config.selectedID);
    if (old) { old.className = "node"; }
    this.config.selectedID = id;
    var a = $("s" + this.obj + id);
    if (a) { a.className = "nodeSel"; }
};
dTree.prototype.toggle = function (id) {
    var node = this.nodes[id];
    if (!node.loaded) { this.getChildren(id); return; }
    node.open = !node.open;
    this.render(node);
};
// 取得子节点；callback 在节点加载后调用。
dTree.prototype.getChildren = function (id, callback) {
    var tree = this;
    AjaxRequest(this.url("_action=getchildren&_parentid=" + id), "", function (r) {
        var node = tree.nodes[id], list = eval("(" + r.trim() + ")") || [];
        node.children = [];
        for (var i = 0; i < list.length; i++) {
            if (!list[i]) { continue; }
            tree.add(list[i][0], id, list[i][1], false, list[i][3], list[i][4], list[i][5], list[i][2]);
        }
        node.loaded = true;
        node.open = true;
        tree.render(node);
        if (callback) { callback(); }
        else if (id == tree.root.id) { tree.openLocation(); }
    }, null);
};
// 首次加载时展开 selectedID 或 openedID 所在的路径并选中该节点；openedID（上次打开的节点）还在目标框架中打开。
// 节点已在树中时直接选中，不再取 getlocation；文件服务器的菜单没有 getlocation（答的是页面本身），不在树中的节点（已删除的服务器）不打开。
dTree.prototype.openLocation = function () {
    var tree = this, opened = this.config.selectedID == null, id = opened ? this.config.openedID : this.config.selectedID;
    if (id == null || id === "") { return; }
    function show() {
        var a = $("s" + tree.obj + id);
        if (a) { tree.select(id); if (opened) { ToClick(a); } }
    }
    if (this.nodes[id]) { show(); return; }
    AjaxRequest(this.url("_action=getlocation&_id=" + id), "", function (r) {
        var path = r.trim().charAt(0) == "[" ? eval("(" + r.trim() + ")") : [], i = 0;
        function next() {
            while (i < path.length - 1 && tree.nodes[path[i]] && tree.nodes[path[i]].loaded) { i++; }
            if (i < path.length - 1 && tree.nodes[path[i]]) { tree.getChildren(path[i++], next); return; }
            show();
        }
        next();
    }, null);
};
