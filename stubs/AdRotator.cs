// Stand-in for the ad service, which can't be had here: one placeholder line.

namespace HanumanInstitute.Apps.AdRotator;

public class AdRotator : TextBlock
{
    public AdRotator() => Text = "Advertisement";
}

public class AdRotatorViewModel;
