// Stands in for the game server's operator console (the stand-in's stdin, a command a line): a TV
// notice to every role in the game, and a mail to a role.
using System.Linq;

public partial class Game
{
    /// <summary>
    /// Carries out one operator command:
    /// <c>notice TEXT</c> pushes toc_player_notice of type 2 (the hall's TV) to every role in the game;
    /// <c>mail NAME ID#COUNT;... TITLE</c> mails the role of that name the items (<c>-</c> for none)
    /// under the title.
    /// </summary>
    internal void Operate(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1] : "";
        if (words[0] == "notice" && rest != "")
        {
            foreach (Session s in mServer.Sessions.Where(s => s.Role != null).ToList())
                s.Send(new toc_player_notice { msg = rest, type = 2 });
            GameServer.Log("notice sent: " + rest);
            return;
        }
        string[] args = rest.Split(new[] { ' ' }, 3);
        Role role = args.Length == 3 ? Roles.FirstOrDefault(r => r.Data.name == args[0]) : null;
        if (words[0] == "mail" && role != null)
        {
            var items = args[1] == "-" ? new Attachment[0] : args[1].Split(';').Select(ItemInfo.Parse).Select(i => new Attachment { item_id = i.ID, item_cnt = i.cnt }).ToArray();
            SendMail(role, new Mail { from_name = "系统", title = args[2], content = args[2], reason = 1, attachment = items });
            GameServer.Log("mail sent to " + role.Data.name);
            return;
        }
        GameServer.Log("unknown command: " + line + " (notice TEXT | mail NAME ID#COUNT;...|- TITLE | lua CODE | fix CODE)");
    }
}
