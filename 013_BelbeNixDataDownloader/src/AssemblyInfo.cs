// log4net reads its settings (the log file <exe>.log beside the program) from the program's .config.
[assembly: log4net.Config.XmlConfigurator(Watch = false)]
