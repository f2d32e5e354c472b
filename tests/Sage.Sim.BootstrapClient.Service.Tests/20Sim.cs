// Test update for 010's Client: a stand-in for the Sim2 installer 20Sim.exe, built and strong-name signed
// by the service tests (and by the README's commands) with mcs. Started by Client.Install, it leaves
// installed.txt in its working directory, the download folder.
class Update
{
    static void Main()
    {
        System.IO.File.WriteAllText("installed.txt", System.DateTime.Now.ToString());
        System.Console.WriteLine("20Sim.exe: the Sim2 update installer ran.");
    }
}
