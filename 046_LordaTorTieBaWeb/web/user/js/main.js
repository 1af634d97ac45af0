// 控制面板脚本
function ListTopic(boardID, boardName) { return ShowUrlDialog(boardName + "吧", "listtopic.ashx?boardid=" + boardID); }
function ListReply(topicID, title) { return ShowUrlDialog(title, "../listreply.ashx?topicid=" + topicID); }
function ListBoardMember(boardID) { return ShowUrlDialog("会员", "listboardmember.ashx?boardid=" + boardID); }
function ListBoardFile(boardID) { return ShowUrlDialog("文件", "listboardfile.ashx?boardid=" + boardID); }
