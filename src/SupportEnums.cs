/// <summary>LevelFade: Classic plays once, PingPong plays back once, Loop repeats.</summary>
public enum AnimMode { Classic, PingPong, Loop }

public enum DayFormat { Year, YearMonth, YearMonthDay, Month, MonthDay, Day }

public enum AskType { Ask4Rate, Ask4Share }

/// <summary>Stored as AskFor's first answer and used as the index of its rate buttons.</summary>
public enum Ask4RateType { TypeA = 0, TypeB = 1, TypeC = 2 }
