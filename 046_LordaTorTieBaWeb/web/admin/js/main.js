// 后台页面脚本
function ListTopic(boardID, boardName) { return ShowUrlDialog(boardName + "吧", "listtopic.ashx?boardid=" + boardID); }
function ListReply(topicID, title) { return ShowUrlDialog(title, "../listreply.ashx?topicid=" + topicID); }
function SetManager(boardID, boardName) { return ShowUrlDialog(boardName + "吧 吧主", "listboardmanager.ashx?boardid=" + boardID); }
function SetMember(boardID, boardName) { return ShowUrlDialog(boardName + "吧 会员", "listboardmember.ashx?boardid=" + boardID); }
function ListBoardFile(boardID) { return ShowUrlDialog("文件", "../listboardfile.ashx?boardid=" + boardID); }
function CheckAddBoard() { return true; }
function CheckSetting() { return true; }
