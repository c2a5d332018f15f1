agent {0} = {}

function {0}:OnStartPlay()
end

function {0}:OnClick()
end

function {0}:OnActive()
end

function {0}:OnUnActive()
end
