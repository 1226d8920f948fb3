# Builds with the dotnet SDK; the program and the tests run under Mono.
CONFIG ?= Debug
OUT = src/bin/$(CONFIG)/net48
TESTOUT = tests/Bullet.Tests/bin/$(CONFIG)/net48
PACKAGES = $(shell dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
RUNNER = $(PACKAGES)/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

.PHONY: build test run

build:
	dotnet build tests/Bullet.Tests -c $(CONFIG) -v q -nologo

# GL contexts and Mono's Windows Forms crash when tests run at once. Mesa's shader cache would
# skip compiles it has seen before, and the warnings in their logs.
test: build
	cd $(TESTOUT) && MESA_SHADER_CACHE_DISABLE=true xvfb-run -a -s "-screen 0 1024x768x24" mono $(RUNNER) Bullet.Tests.dll -parallel none -noshadow -appdomains denied

# Needs a display: xvfb-run -a make run where there is none. ARGS=old starts OldGame.
run:
	dotnet build src -c $(CONFIG) -v q -nologo
	cd $(OUT) && mono Bullet.exe $(ARGS)
